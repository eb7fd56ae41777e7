/*
 * Creates and tracks the current user. ResolveCurrentUserAsync builds a user through the
 * overridable CreateUser, injects it, and awaits a profile refresh before returning it. Platform
 * subclasses override CreateUser. Users yields only the current user, which is null until it is
 * resolved.
 */
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using LoG.Core.Injection;
using System.Collections.Generic;

namespace LoG
{
	public class UserManager
	{
		[CanBeNull] public User CurrentUser { get; protected set; } = null;
		public virtual IEnumerable<User> Users
		{
			get
			{
				yield return CurrentUser;
			}
		}

		[InjectField]
		protected Log _log;

		[InjectField]
		protected Injector _injector;

		[InjectField]
		protected AccountServiceClient _accountService;

		public virtual async UniTask<User> ResolveCurrentUserAsync()
		{
			CurrentUser = _injector.Inject(CreateUser());
			await CurrentUser.Profile.RefreshAsync();

			return CurrentUser;
		}

		public virtual UniTask<AccountError> LoginCurrentUserWithEmailAddressAsync()
		{
			if (CurrentUser != null)
			{
				return _accountService.LoginWithEmailAddressAsync(CurrentUser);
			}

			// Without a current user, no service call is made and a NoCurrentUser error is
			// returned.
			return UniTask.FromResult(AccountOutcome.NoCurrentUser.ToAccountError("No current user"));
		}

		protected virtual User CreateUser()
		{
			return new User();
		}
	}
}
