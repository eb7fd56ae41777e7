/*
 * Adapts the platform layer to Steam through the Steamworks API. InitializeAsync runs the base
 * setup, then starts Steamworks, and installs the warning hook and the overlay callback only if
 * that start succeeds. Frame must be called regularly so that queued Steam callbacks are
 * dispatched; the overlay callback turns them into the system-UI opened and closed events.
 * IsSteamworksInitialized gates callback pumping, shutdown and the language lookup. The Steam Deck
 * queries and OpenURL call Steam without checking it.
 */
using Cysharp.Threading.Tasks;
using LoG.Core.Injection;
using Steamworks;
using Zenject;

namespace LoG
{
	public class AppPlatformSteam : AppPlatform
	{
		[InjectField]
		private BuildInfo _buildInfo = null;

		public bool IsSteamworksInitialized { get; private set; } = false;

		/// <summary>
		/// Static copy of the instance log, read by the warning-hook lambda; Shutdown sets it back
		/// to null.
		/// </summary>
		private static Log _staticLog = null;
		/// <summary>
		/// Held in a field so the delegate given to native Steam code stays referenced for as long
		/// as the hook is installed.
		/// </summary>
		private SteamAPIWarningMessageHook_t _steamAPIwarningMessageHook = null;
		/// <summary>
		/// Keeps the overlay callback registration referenced; without it the registration could be
		/// collected and overlay events would stop arriving.
		/// </summary>
		private Callback<GameOverlayActivated_t> _gameOverlayToggled = null;

		public override async UniTask InitializeAsync()
		{
			await base.InitializeAsync();
			_staticLog = _log;
			// The rest of Steam setup and every later Steam call in Frame, Shutdown and the
			// language lookup depend on this flag being true.
			IsSteamworksInitialized = SteamAPI.Init();
			if (IsSteamworksInitialized)
			{
				// Reports every Steam API warning as an error, whatever its severity.
				_steamAPIwarningMessageHook = (severity, text) => _staticLog.Error(text.ToString());
				SteamUtils.SetWarningMessageHook(_steamAPIwarningMessageHook);
				RegisterCallbacks();
			}
		}

		public override void Shutdown()
		{
			if (IsSteamworksInitialized)
			{
				SteamAPI.Shutdown();
				IsSteamworksInitialized = false;
			}

			// Cleared even when Steamworks never started, so the static field does not keep the
			// log alive after shutdown.
			_staticLog = null;
		}

		public override void Frame()
		{
			if (IsSteamworksInitialized)
			{
				// Callbacks registered in RegisterCallbacks, such as the overlay toggle, only fire
				// from inside this call.
				SteamAPI.RunCallbacks();
			}
		}

		private void RegisterCallbacks()
		{
			_gameOverlayToggled = Callback<GameOverlayActivated_t>.Create(OnGameOverlayToggled);
		}

		private void OnGameOverlayToggled(GameOverlayActivated_t callbackResult)
		{
			// A nonzero value other than 1 is also treated as closed.
			if (callbackResult.m_bActive == 1)
			{
				OnSystemUIOpened?.Invoke();
			}
			else
			{
				OnSystemUIClosed?.Invoke();
			}
		}

		public override StringTableLanguage GetStringTableLanguage()
		{
			if (IsSteamworksInitialized)
			{
				var currentLanguage = SteamApps.GetCurrentGameLanguage();
				// Matches Steam's lowercase language codes; for example "koreana" gives Korean. An
				// unknown code falls through to the base result.
				switch (currentLanguage)
				{
					case "english":
						return StringTableLanguage.English;
					case "french":
						return StringTableLanguage.French;
					case "italian":
						return StringTableLanguage.Italian;
					case "german":
						return StringTableLanguage.German;
					case "spanish":
						return StringTableLanguage.Spanish;
					case "russian":
						return StringTableLanguage.Russian;
					case "dutch":
						return StringTableLanguage.Dutch;
					case "schinese":
						return StringTableLanguage.SimplifiedChinese;
					case "koreana":
						return StringTableLanguage.Korean;
					case "japanese":
						return StringTableLanguage.Japanese;
					case "brazilian":
						return StringTableLanguage.BrazilianPortuguese;
					case "polish":
						return StringTableLanguage.Polish;
					case "tchinese":
						return StringTableLanguage.TraditionalChinese;
				}
			}

			// Also used when Steamworks is not initialized.
			return base.GetStringTableLanguage();
		}

		public override bool IsSystemHandHeld()
		{
			return SteamUtils.IsSteamRunningOnSteamDeck();
		}

		public override bool IsSystemDocked()
		{
			// True only when running on a Steam Deck that is also in Big Picture mode.
			return IsSystemHandHeld() && SteamUtils.IsSteamInBigPictureMode();
		}


		public override void OpenURL(string url)
		{
			SteamFriends.ActivateGameOverlayToWebPage(url);
		}
	}
}
