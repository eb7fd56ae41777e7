// Stand-in for PWDTK (the Password Toolkit), not the real package: the policy check, salt and
// PBKDF2 hashing src/UserProfile.cs calls, hashing handed on to System.Security.Cryptography.
using System;
using System.Linq;
using System.Security.Cryptography;

namespace PWDTK_DOTNET
{
	public class PasswordPolicyException : Exception
	{
		public PasswordPolicyException(string message) : base(message)
		{
		}
	}

	public static class PWDTK
	{
		/// <summary>Bytes of hash PasswordToHash gives (PBKDF2 with HMAC-SHA512).</summary>
		private const int HashSize = 64;

		public class PasswordPolicy
		{
			public readonly int UppercaseLength;
			public readonly int NonAlphaLength;
			public readonly int NumericLength;
			public readonly int MinLength;
			public readonly int MaxLength;

			public PasswordPolicy(int uppercaseLength, int nonAlphaLength, int numericLength, int minLength, int maxLength)
			{
				UppercaseLength = uppercaseLength;
				NonAlphaLength = nonAlphaLength;
				NumericLength = numericLength;
				MinLength = minLength;
				MaxLength = maxLength;
			}
		}

		/// <summary>True when password keeps every rule of policy; otherwise false, with pwdPolicyException naming the broken rule.</summary>
		public static bool TryPasswordPolicyCompliance(string password, PasswordPolicy policy, ref PasswordPolicyException pwdPolicyException)
		{
			string broken =
				password.Length < policy.MinLength ? $"Password must be at least {policy.MinLength} characters long" :
				password.Length > policy.MaxLength ? $"Password must be at most {policy.MaxLength} characters long" :
				password.Count(char.IsUpper) < policy.UppercaseLength ? $"Password must contain at least {policy.UppercaseLength} uppercase characters" :
				password.Count(char.IsDigit) < policy.NumericLength ? $"Password must contain at least {policy.NumericLength} numeric characters" :
				password.Count(c => !char.IsLetterOrDigit(c)) < policy.NonAlphaLength ? $"Password must contain at least {policy.NonAlphaLength} non-alphanumeric characters" :
				null;
			if (broken != null)
			{
				pwdPolicyException = new PasswordPolicyException(broken);
			}
			return broken == null;
		}

		public static byte[] GetRandomSalt(int saltLength) => RandomNumberGenerator.GetBytes(saltLength);

		public static byte[] PasswordToHash(byte[] salt, string password, int iterationCount) =>
			Rfc2898DeriveBytes.Pbkdf2(password, salt, iterationCount, HashAlgorithmName.SHA512, HashSize);
	}
}
