using Cysharp.Threading.Tasks;
using Steamworks;
using UnityEngine;

namespace LoG
{
	public partial class UserProfileSteam : UserProfile
	{
		/// <summary>
		/// Name, avatar textures and their cleanup all come from Steam for this profile's Steam id.
		/// </summary>
		public override string DisplayName => SteamFriends.GetFriendPersonaName(_steamId);

		/// <summary>
		/// Returns a black texture until an avatar has loaded, so callers never get null.
		/// </summary>
		public override Texture2D SmallProfilePic => _smallProfilePic != null ? _smallProfilePic : Texture2D.blackTexture;
		public override Texture2D MediumProfilePic => _mediumProfilePic != null ? _mediumProfilePic : Texture2D.blackTexture;
		public override Texture2D LargeProfilePic => _largeProfilePic != null ? _largeProfilePic : Texture2D.blackTexture;

		private readonly CSteamID _steamId;
		private Texture2D _smallProfilePic = null;
		private Texture2D _mediumProfilePic = null;
		private Texture2D _largeProfilePic = null;

		public UserProfileSteam(UserId userId) : base(userId)
		{
			// Only the low 64 bits of the UserId survive this conversion.
			_steamId = (CSteamID)userId;
		}

		~UserProfileSteam()
		{
			// Destroys the Unity textures that belong to this profile when it is finalized. The
			// finalizer runs on the GC's thread, where Unity refuses to destroy objects, so the
			// textures are destroyed on the main thread in the next frame.
			UniTask.Post(() =>
			{
				DestroyTexture(ref _smallProfilePic);
				DestroyTexture(ref _mediumProfilePic);
				DestroyTexture(ref _largeProfilePic);
			});
		}

		/// <summary>
		/// Loads all three avatar sizes at once and completes straight away, with no wait for
		/// downloads.
		/// </summary>
		public override UniTask RefreshAsync()
		{
			int smallImageId = SteamFriends.GetSmallFriendAvatar(_steamId);
			LoadAvatarTexture(smallImageId, ref _smallProfilePic);

			int mediumImageId = SteamFriends.GetMediumFriendAvatar(_steamId);
			LoadAvatarTexture(mediumImageId, ref _mediumProfilePic);

			int largeImageId = SteamFriends.GetLargeFriendAvatar(_steamId);
			LoadAvatarTexture(largeImageId, ref _largeProfilePic);

			return UniTask.CompletedTask;
		}

		private void DestroyTexture(ref Texture2D texture)
		{
			if (texture == null)
			{
				return;
			}

			// Unity textures are native objects that the GC does not free, so they need an
			// explicit Destroy.
			UnityEngine.Object.Destroy(texture);
			texture = null;
		}
	}
}
