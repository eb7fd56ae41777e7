/*
 * Tests the Steam platform layer, the Steam user manager and profile, password rules and UserId.
 * The tests set the Steamworks static members directly (IsSteamRunning, GameLanguage,
 * PendingCallbacks, Images and so on) and then read what the platform reports. Platform tests
 * build an injector that has itself and a Log bound, start AppPlatformSteam by blocking on
 * InitializeAsync, and drive it by queuing callbacks and calling Frame. These statics are shared
 * by every test, so tests reset the ones they depend on.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LoG;
using Steamworks;
using UnityEngine;
using Xunit;

namespace LoG.Tests
{
	public class PlatformTests
	{
		private static Injector MakeInjector()
		{
			var injector = new Injector(new Zenject.DiContainer(null));
			// Binding the injector to itself lets the objects it injects resolve it.
			injector.Bind(injector);
			injector.Bind(new Log("Platform"));
			return injector;
		}

		private static AppPlatformSteam StartSteam(bool running)
		{
			// The running flag and the callback queue are static, so they are reset before each
			// start to stop state from earlier tests leaking in.
			SteamAPI.IsSteamRunning = running;
			SteamAPI.PendingCallbacks.Clear();
			var platform = MakeInjector().BindAndInject(new AppPlatformSteam());
			platform.InitializeAsync().GetAwaiter().GetResult();
			return platform;
		}

		[Fact]
		public void SteamPlatformAnswersFromSteamAndPumpsOverlayEvents()
		{
			AppPlatformSteam platform = StartSteam(true);
			var events = new List<string>();
			platform.OnSystemUIOpened += () => events.Add("opened");
			platform.OnSystemUIClosed += () => events.Add("closed");
			SteamApps.GameLanguage = "schinese";
			SteamUtils.RunningOnSteamDeck = true;
			SteamUtils.InBigPictureMode = true;

			Assert.True(platform.IsSteamworksInitialized);
			Assert.NotNull(SteamUtils.WarningMessageHook);
			Assert.Equal(StringTableLanguage.SimplifiedChinese, platform.GetStringTableLanguage());
			Assert.True(platform.IsSystemHandHeld());
			Assert.True(platform.IsSystemDocked());
			platform.OpenURL("https://example.com/news");
			Assert.Equal("https://example.com/news", SteamFriends.OverlayWebPage);

			// Queued overlay callbacks are delivered only when Frame runs, so nothing fires on
			// enqueue; m_bActive 1 raises opened and 0 raises closed.
			SteamAPI.PendingCallbacks.Enqueue(new GameOverlayActivated_t { m_bActive = 1 });
			Assert.Empty(events);
			platform.Frame();
			SteamAPI.PendingCallbacks.Enqueue(new GameOverlayActivated_t { m_bActive = 0 });
			platform.Frame();
			Assert.Equal(new[] { "opened", "closed" }, events);

			platform.Shutdown();
			Assert.False(platform.IsSteamworksInitialized);
			Assert.False(SteamAPI.IsInitialized);
			// A second Shutdown leaves Steam alone.
			SteamAPI.IsInitialized = true;
			platform.Shutdown();
			Assert.True(SteamAPI.IsInitialized);
			// Restores the shared static flag so later tests start from an uninitialized Steam.
			SteamAPI.IsInitialized = false;
		}

		[Fact]
		public void KoreanSteamClientGetsKorean()
		{
			AppPlatformSteam platform = StartSteam(true);
			SteamApps.GameLanguage = "koreana";
			Assert.Equal(StringTableLanguage.Korean, platform.GetStringTableLanguage());
		}

		[Fact]
		public void LanguageAndDockFallBackOutsideTheTable()
		{
			AppPlatformSteam platform = StartSteam(true);
			SteamApps.GameLanguage = "latam";
			// A Steam language missing from the table falls back to English.
			Assert.Equal(StringTableLanguage.English, platform.GetStringTableLanguage());
			SteamUtils.RunningOnSteamDeck = false;
			SteamUtils.InBigPictureMode = true;
			// Docked requires both Steam Deck and Big Picture; either one alone gives false.
			Assert.False(platform.IsSystemDocked());
			SteamUtils.RunningOnSteamDeck = true;
			SteamUtils.InBigPictureMode = false;
			Assert.False(platform.IsSystemDocked());
			platform.Shutdown();

			// With Steam not running, Steamworks stays off, the language falls back to English
			// whatever the client reports, and queued overlay callbacks are not delivered.
			platform = StartSteam(false);
			bool opened = false;
			platform.OnSystemUIOpened += () => opened = true;
			SteamApps.GameLanguage = "french";
			SteamAPI.PendingCallbacks.Enqueue(new GameOverlayActivated_t { m_bActive = 1 });
			platform.Frame();

			Assert.False(platform.IsSteamworksInitialized);
			Assert.Equal(StringTableLanguage.English, platform.GetStringTableLanguage());
			Assert.False(opened);
			// The undelivered callback is cleared so it cannot reach another test.
			SteamAPI.PendingCallbacks.Clear();
		}

		private static byte[] RowNumbered(uint size)
		{
			// Byte 0 of each pixel holds its row, counted from the top as Steam stores it.
			var rgba = new byte[size * size * 4];
			for (int i = 0; i < rgba.Length; i += 4)
			{
				// i / 4 is the pixel index, and dividing by size gives its row; for size 32, i =
				// 132 is pixel 33, which is in row 1.
				rgba[i] = (byte)(i / 4 / size);
			}
			return rgba;
		}

		[Fact]
		public void CurrentSteamUserShowsPersonaAndAvatars()
		{
			SteamUser.SteamID = new CSteamID(76561197960287930UL);
			SteamFriends.PersonaName = "Gordon";
			SteamUtils.Images.Clear();
			SteamUtils.Images[1] = (32, 32, RowNumbered(32));
			SteamUtils.Images[2] = (64, 64, RowNumbered(64));
			SteamFriends.SmallAvatar = 1;
			SteamFriends.MediumAvatar = 2;
			SteamFriends.LargeAvatar = 3; // not downloaded yet
			var users = MakeInjector().BindAndInject(new UserManagerSteam());

			User user = users.ResolveCurrentUserAsync().GetAwaiter().GetResult();

			Assert.IsType<UserSteam>(user);
			Assert.Equal(76561197960287930UL, (ulong)user.Id);
			Assert.Equal("Gordon", user.Profile.DisplayName);
			Assert.Equal(64, user.Profile.MediumProfilePic.width);
			// Avatar 3 has no image yet, so the profile uses Unity's black texture in its place.
			Assert.Same(Texture2D.blackTexture, user.Profile.LargeProfilePic);
			byte[] small = user.Profile.SmallProfilePic.GetRawTextureData();
			Assert.Equal(32 * 32 * 4, small.Length);
			// Unity's rows run bottom to top: Steam's last row comes first.
			Assert.Equal(31, small[0]);
			Assert.Equal(0, small[small.Length - 4]);

			SteamUtils.Images[3] = (184, 184, RowNumbered(184));
			// After the image appears, a refresh replaces the placeholder with the 184-pixel
			// avatar.
			user.Profile.RefreshAsync().GetAwaiter().GetResult();
			Assert.Equal(184, user.Profile.LargeProfilePic.height);

			// A finalized profile's textures are destroyed in the next frame, not on the GC's thread.
			Texture2D avatar = AvatarOfDroppedProfile(user.Id);
			// The profile created in the helper is unreachable by now, so the GC can finalize it;
			// the texture still exists after the finalizers run and is destroyed only once
			// Frames.Run(1) pumps a frame, and Unity's == then reports it as null.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Assert.True(avatar != null);
			Frames.Run(1);
			Assert.True(avatar == null);
		}

		/// <summary>
		/// NoInlining keeps the profile local to this call, so nothing in the caller keeps it
		/// reachable after the return.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Texture2D AvatarOfDroppedProfile(UserId userId)
		{
			var profile = new UserProfileSteam(userId);
			// Started without awaiting; the small avatar is read as soon as the call returns.
			profile.RefreshAsync();
			return profile.SmallProfilePic;
		}

		[Fact]
		public void PasswordPolicyEdgesAndPerUserCredentials()
		{
			var injector = MakeInjector();
			var profile = injector.Inject(new UserProfile(new UserId(7001)));
			var other = new UserProfile(new UserId(7002));

			// Rejected in turn: only five characters, no upper-case letter, no digit, and 65
			// characters; together with the accepted six-character Abcde1 and the 64-character
			// password below, the allowed length is 6 to 64.
			Assert.False(profile.TrySetPassword("Abcd1"));
			Assert.False(profile.TrySetPassword("abcdef1"));
			Assert.False(profile.TrySetPassword("Abcdefg"));
			Assert.False(profile.TrySetPassword("A1" + new string('a', 63)));
			// Failed attempts leave Password empty.
			Assert.Equal("", profile.Password);
			Assert.True(profile.TrySetPassword("Abcde1"));
			string hash = profile.Password;
			// The stored value is the Base64 text of 64 bytes, not the password itself.
			Assert.Equal(64, System.Convert.FromBase64String(hash).Length);
			// A rejected password keeps the earlier hash.
			Assert.False(profile.TrySetPassword("short"));
			Assert.Equal(hash, profile.Password);
			Assert.True(profile.TrySetPassword("A1" + new string('a', 62)));
			Assert.NotEqual(hash, profile.Password);

			profile.EmailAddress = "jo.doe+7@mail.example";
			// The username drops the dots, the plus sign and the at sign from the email.
			Assert.Equal("jodoe7mailexample", profile.Username);
			Assert.True(profile.HasLoginCredentials);
			// Setting one profile's email leaves another profile's untouched, so credentials
			// belong to each user.
			Assert.Equal("", other.EmailAddress);
			Assert.False(other.HasLoginCredentials);

			var users = injector.Inject(new UserManager());
			AccountError error = users.LoginCurrentUserWithEmailAddressAsync().GetAwaiter().GetResult();
			// With no current user resolved, email login reports NoCurrentUser.
			Assert.Equal(AccountOutcome.NoCurrentUser, error.Outcome);
		}

		[Fact]
		public void UserIdOrdersComparesAndPrints()
		{
			var low = new UserId(5UL);
			var high = new UserId(0xFFUL);

			Assert.True(low.CompareTo(high) < 0);
			Assert.True(high.CompareTo(low) > 0);
			Assert.Equal(0, low.CompareTo(new UserId(5)));
			Assert.True(low == new UserId(5));
			Assert.True(low != high);
			Assert.True(low.Equals(5UL));
			// A boxed int 5 does not count as equal, while ulong 5 does.
			Assert.False(low.Equals(5));
			Assert.Equal(new UserId(5).GetHashCode(), low.GetHashCode());
			// ToString gives 32 upper-case hex digits padded with zeros: 0xFF prints as 30 zeros
			// followed by FF.
			Assert.Equal(new string('0', 30) + "FF", high.ToString());
			// A negative int converts to all one-bits: -1 becomes ulong.MaxValue.
			Assert.Equal(ulong.MaxValue, (ulong)new UserId(-1));
			Assert.Equal(UserId.Invalid, new UserId(0));
		}
	}
}
