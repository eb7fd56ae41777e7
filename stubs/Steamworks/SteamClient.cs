// Stand-in for Steamworks.NET and the Steam client (not the real ones): the user, app, utils and
// friends interfaces src/ calls, answering from plain settable fields. The client knows one user,
// the logged-on one, so every CSteamID asked about answers as that user.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong id)
		{
			m_SteamID = id;
		}

		public override string ToString() => m_SteamID.ToString();
	}

	public struct HAuthTicket
	{
		public uint m_HAuthTicket;
	}

	public static class SteamUser
	{
		public static bool LoggedOn = false;
		public static CSteamID SteamID = new CSteamID(0);

		/// <summary>The bytes GetAuthSessionTicket hands out.</summary>
		public static byte[] AuthSessionTicket = new byte[0];

		private static uint _lastTicket = 0;

		public static bool BLoggedOn() => LoggedOn;

		public static CSteamID GetSteamID() => SteamID;

		/// <summary>Copies the ticket into pTicket and returns a new handle for it.</summary>
		public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
		{
			Array.Copy(AuthSessionTicket, pTicket, AuthSessionTicket.Length);
			pcbTicket = (uint)AuthSessionTicket.Length;
			return new HAuthTicket { m_HAuthTicket = ++_lastTicket };
		}
	}

	public static class SteamApps
	{
		/// <summary>Steam's language name, e.g. "english", "schinese".</summary>
		public static string GameLanguage = "english";

		public static string GetCurrentGameLanguage() => GameLanguage;
	}

	public static class SteamUtils
	{
		public static bool RunningOnSteamDeck = false;
		public static bool InBigPictureMode = false;

		/// <summary>Images by handle: size and RGBA bytes, rows top to bottom.</summary>
		public static readonly Dictionary<int, (uint Width, uint Height, byte[] Rgba)> Images = new Dictionary<int, (uint Width, uint Height, byte[] Rgba)>();

		/// <summary>The hook set by SetWarningMessageHook; the client calls it with its warnings.</summary>
		public static SteamAPIWarningMessageHook_t WarningMessageHook;

		public static bool IsSteamRunningOnSteamDeck() => RunningOnSteamDeck;

		public static bool IsSteamInBigPictureMode() => InBigPictureMode;

		public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
		{
			WarningMessageHook = pFunction;
		}

		public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
		{
			bool found = Images.TryGetValue(iImage, out var image);
			pnWidth = image.Width;
			pnHeight = image.Height;
			return found;
		}

		public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
		{
			if (!Images.TryGetValue(iImage, out var image) || nDestBufferSize < image.Rgba.Length)
			{
				return false;
			}

			Array.Copy(image.Rgba, pubDest, image.Rgba.Length);
			return true;
		}
	}

	public static class SteamFriends
	{
		public static string PersonaName = "";

		/// <summary>Image handles (keys of SteamUtils.Images) of the user's avatar; 0 means none.</summary>
		public static int SmallAvatar = 0;
		public static int MediumAvatar = 0;
		public static int LargeAvatar = 0;

		/// <summary>The last page ActivateGameOverlayToWebPage opened in the overlay.</summary>
		public static string OverlayWebPage = null;

		public static string GetFriendPersonaName(CSteamID steamIDFriend) => PersonaName;

		public static int GetSmallFriendAvatar(CSteamID steamIDFriend) => SmallAvatar;

		public static int GetMediumFriendAvatar(CSteamID steamIDFriend) => MediumAvatar;

		public static int GetLargeFriendAvatar(CSteamID steamIDFriend) => LargeAvatar;

		public static void ActivateGameOverlayToWebPage(string pchURL)
		{
			OverlayWebPage = pchURL;
		}
	}
}
