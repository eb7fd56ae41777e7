// Stand-in for Steamworks.NET and the Steam client (not the real ones): SteamAPI, callbacks and
// the warning hook, as src/ calls them. The client is not running until a caller sets IsSteamRunning.
using System;
using System.Collections.Generic;
using System.Text;

namespace Steamworks
{
	public static class SteamAPI
	{
		/// <summary>Whether the Steam client is running; Init succeeds only then. False by default.</summary>
		public static bool IsSteamRunning = false;

		/// <summary>Set by a successful Init, cleared by Shutdown.</summary>
		public static bool IsInitialized = false;

		/// <summary>Callback results the client has posted (e.g. a GameOverlayActivated_t); RunCallbacks delivers them.</summary>
		public static readonly Queue<object> PendingCallbacks = new Queue<object>();

		internal static Action<object> Dispatch;

		public static bool Init()
		{
			IsInitialized = IsSteamRunning;
			return IsInitialized;
		}

		/// <summary>Ends the session: registered callbacks and the warning hook are dropped.</summary>
		public static void Shutdown()
		{
			IsInitialized = false;
			Dispatch = null;
			SteamUtils.WarningMessageHook = null;
		}

		/// <summary>Hands each pending callback result to the callbacks registered for its type; nothing before Init.</summary>
		public static void RunCallbacks()
		{
			while (IsInitialized && PendingCallbacks.TryDequeue(out object result))
			{
				Dispatch?.Invoke(result);
			}
		}
	}

	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		/// <summary>Registers func for results of type T until SteamAPI.Shutdown.</summary>
		public static Callback<T> Create(DispatchDelegate func)
		{
			SteamAPI.Dispatch += result =>
			{
				if (result is T typed)
				{
					func(typed);
				}
			};
			return new Callback<T>();
		}
	}

	public struct GameOverlayActivated_t
	{
		/// <summary>1 when the overlay opened, 0 when it closed.</summary>
		public byte m_bActive;
	}

	public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);
}
