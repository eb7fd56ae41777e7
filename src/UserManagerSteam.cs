/*
 * Makes the current user a Steam user built from the logged-in Steam account's id.
 */
using Steamworks;

namespace LoG
{
	public class UserManagerSteam : UserManager
	{
		protected override User CreateUser()
		{
			return new UserSteam(SteamUser.GetSteamID());
		}
	}
}
