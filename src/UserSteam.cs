using Steamworks;

namespace LoG
{
	/// <summary>
	/// User identified by a Steam id, which fills the low 64 bits of UserId.
	/// </summary>
	public class UserSteam : User
	{
		public UserSteam(CSteamID steamId)
		{
			Id = new UserId(steamId.m_SteamID);
		}

		protected override UserProfile CreateProfile()
		{
			return new UserProfileSteam(Id);
		}
	}
}
