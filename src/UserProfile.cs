/*
 * Per-user profile that keeps the email address and a hashed password in Unity PlayerPrefs, under
 * keys built from the user id, so each id has its own entries. TrySetPassword checks the password
 * against a policy: at least one uppercase letter and one digit, and 6 to 64 characters. If it
 * passes, a salted hash is stored as Base64; if it fails, the stored value is left untouched. The
 * display name and pictures are placeholders for platform subclasses to override, and RefreshAsync
 * does nothing here.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

using Cysharp.Threading.Tasks;
using LoG.Core.Injection;
using PWDTK_DOTNET;

namespace LoG
{
	public class UserProfile
	{
		public virtual string DisplayName => "";

		public string EmailAddress
		{
			get => PlayerPrefs.GetString(_emailAddressPlayerPrefsKey);
			set => PlayerPrefs.SetString(_emailAddressPlayerPrefsKey, value);
		}
		public string Username => Regex.Replace(EmailAddress, "[^0-9a-zA-Z]+", "");

		/// <summary>
		/// Returns the stored Base64 hash, never the plain password.
		/// </summary>
		public string Password => PlayerPrefs.GetString(_passwordPlayerPrefsKey);

		public bool HasLoginCredentials => !string.IsNullOrEmpty(EmailAddress) && !string.IsNullOrEmpty(Password);

		public readonly UserId Id;

		[InjectField]
		protected Log _log;

		private static readonly PWDTK.PasswordPolicy _passwordPolicy = new PWDTK.PasswordPolicy(
			PasswordMinUppercaseCharacters,
			PasswordMinNonAlphaNumericCharacters,
			PasswordMinNumericCharacters,
			PasswordMinLength,
			PasswordMaxLength
		);

		public const int PasswordMinUppercaseCharacters = 1;
		public const int PasswordMinNonAlphaNumericCharacters = 0;
		public const int PasswordMinNumericCharacters = 1;
		public const int PasswordMinLength = 6;
		public const int PasswordMaxLength = 64;

		private const int SaltSize = 66; // Converts to 88
		private const int Iterations = 10002;

		public virtual Texture2D SmallProfilePic => Texture2D.blackTexture;
		public virtual Texture2D MediumProfilePic => Texture2D.blackTexture;
		public virtual Texture2D LargeProfilePic => Texture2D.blackTexture;

		public UserProfile(UserId userId)
		{
			Id = userId;
		}

		public virtual UniTask RefreshAsync()
		{
			return UniTask.CompletedTask;
		}

		public bool TrySetPassword(string password)
		{
			PasswordPolicyException policyException = new PasswordPolicyException("");
			if (!PWDTK.TryPasswordPolicyCompliance(password, _passwordPolicy, ref policyException))
			{
				return false;
			}

			// The password in all of its hashed glory
			string hash = Convert.ToBase64String(PWDTK.PasswordToHash(PWDTK.GetRandomSalt(SaltSize), password, Iterations));
			PlayerPrefs.SetString(_passwordPlayerPrefsKey, hash);

			return true;
		}

		/// <summary>
		/// Id formats through UserId.ToString, so user 1 gives 31 zeros, then "1:Password".
		/// </summary>
		private string _passwordPlayerPrefsKey => string.Format("{0}:Password", Id);
		private string _emailAddressPlayerPrefsKey => string.Format("{0}:EmailAddress", Id);
	}
}
