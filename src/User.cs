/*
 * Holds one user's id, profile and optional logged-in account. Initialize needs the Injector
 * injected and Id already set, because it creates the profile through the overridable
 * CreateProfile and then binds and injects it. Logging in only stores the account, and Logout
 * clears it.
 */
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using LoG.Core.Injection;

namespace LoG
{
	public class User : IInitialize
	{
		public UserId Id { get; protected set; } = UserId.Invalid;

		[InjectField]
		public Injector Injector { get; private set; } = null;
		public UserProfile Profile { get; protected set; } = null;

		[CanBeNull]
		public AccountClient Account { get; protected set; } = null;

		protected virtual UserProfile CreateProfile()
		{
			return new UserProfile(Id);
		}

		public virtual void Initialize()
		{
			Profile = Injector.BindAndInject(CreateProfile());
		}

		public virtual UniTask LoginAccountAsync(AccountClient account)
		{
			Account = account;
			return UniTask.CompletedTask;
		}

		public virtual void Logout()
		{
			Account = null;
		}
	}
}
