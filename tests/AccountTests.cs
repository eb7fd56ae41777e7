/*
 * Tests the Steam sign-in flow against PlayFabTitleService, which holds players, title data and
 * statistics in process. Each test calls MakeAsync first: it resets the title and Steam's static
 * state, wires the platform, account client and user manager through one Injector, and resolves
 * the current user. The tests then seed players or data and check sign-in, logout, cloud data
 * round trips, error outcomes and email verification. Both services keep their state in statics,
 * so that reset is what stops one test's players and session from reaching the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PlayFab;
using Steamworks;
using Xunit;
using Zenject;

namespace LoG.Tests
{
	public class AccountTests
	{
		public class Save : IJsonObject
		{
			public int Level;
			public string Name;
		}

		/// <summary>
		/// SeedPlayer stores this as a decimal string in CustomId; the first test's check that the
		/// signed-in PlayFabId is "p1" relies on sign-in finding the player by that value.
		/// </summary>
		private const ulong SteamId = 76561198000000001;

		/// <summary>
		/// A fresh title, Steam in the given state, and the account client, platform and user
		/// manager made, bound and injected as the program does, with its current user resolved.
		/// </summary>
		private static async Task<(AccountServiceClientSteam client, UserManagerSteam users, User user)> MakeAsync(bool steamRunning = true)
		{
			// Goes first because the title's players, data and events are static and would
			// otherwise carry over from the previous test.
			PlayFabTitleService.Reset();
			SteamAPI.IsSteamRunning = steamRunning;
			SteamUser.LoggedOn = steamRunning;
			SteamUser.SteamID = new CSteamID(SteamId);
			SteamUser.AuthSessionTicket = new byte[] { 0x0a, 0xff };

			var injector = new Injector(new DiContainer(null));
			// The injector is bound as an instance itself, so objects injected later can have it
			// filled into their members.
			injector.Bind(injector);
			injector.Bind(new Log("Account"));
			// The Steam statics above are already set when InitializeAsync runs, so steamRunning
			// false gives a platform that came up without Steam.
			await injector.BindAndInject(new AppPlatformSteam()).InitializeAsync();
			var client = injector.Inject(new AccountServiceClientSteam());
			// Bound under the base type AccountServiceClient, and before the user manager is
			// injected, so that manager's members of that type can be filled with this client.
			injector.Bind<AccountServiceClient>(client);
			var users = injector.BindAndInject(new UserManagerSteam());
			// The user exists before any sign-in but has no Account yet, as
			// PlatformFailureReturnsBeforePlayFab asserts after a failed login.
			return (client, users, await users.ResolveCurrentUserAsync());
		}

		private static PlayFabTitleService.Player SeedPlayer()
		{
			var player = new PlayFabTitleService.Player { PlayFabId = "p1", CustomId = SteamId.ToString() };
			PlayFabTitleService.Instance.Players.Add(player);
			return player;
		}

		[Fact]
		public async Task SteamSignInGivesUserTheAccountAndLogoutTakesItAway()
		{
			var (client, users, user) = await MakeAsync();
			SeedPlayer();
			PlayFabTitleService.Instance.TitleData["motd"] = "hello";
			bool loggedInAtSuccess = false, loggedOut = false;
			// Captures the state at the moment OnAuthSuccess fires: the client must already count
			// as logged in, the account must be attached and PlayFab's static player id set by
			// then.
			client.OnAuthSuccess += () => loggedInAtSuccess = client.IsLoggedIn && user.Account != null && PlayFabSettings.staticPlayer.PlayFabId == "p1";
			client.OnLogout += () => loggedOut = true;

			// A null result is success; a failed login returns an object with an Outcome, as in
			// PlatformFailureReturnsBeforePlayFab.
			Assert.Null(await users.LoginCurrentUserWithEmailAddressAsync());
			Assert.True(loggedInAtSuccess);
			// Title data set on the title before sign-in is expected on the account right after
			// it, with no separate download.
			Assert.Equal("hello", user.Account.TitleData.GetValue("motd"));

			client.Logout(user);
			Assert.True(loggedOut);
			Assert.False(client.IsLoggedIn);
			Assert.Null(user.Account);
			// Logout is expected to clear the ticket and entity token on PlayFab's static player
			// too, not only the client's own flag.
			Assert.Null(PlayFabSettings.staticPlayer.ClientSessionTicket);
			Assert.Null(PlayFabSettings.staticPlayer.EntityToken);
		}

		[Fact]
		public async Task CloudDataRoundTripsThroughUserAccount()
		{
			var (client, users, user) = await MakeAsync();
			var player = SeedPlayer();
			player.UserData["save"] = "{}";
			await users.LoginCurrentUserWithEmailAddressAsync();
			// "level" is new to the player; "save" is changed in place.
			user.Account.UserData.SetValue("level", 7);
			// Stored as JSON text and read back below with GetJson<Save>, which the test expects
			// to give the same Name.
			user.Account.UserData.SetValueJson("save", new Save { Level = 7, Name = "forest" });
			user.Account.Statistics.SetValue("kills", 12);
			// A null key list uploads every key set locally: both "level" and "save" are read back
			// after the next sign-in.
			Assert.Equal(AccountOutcome.Success, await user.Account.UserData.UploadAsync(null));
			Assert.Equal(AccountOutcome.Success, await user.Account.Statistics.UploadAsync(new List<string> { "kills" }));
			// Logging out drops user.Account, so the values checked after the next sign-in come
			// from the title and not from this local copy.
			client.Logout(user);

			await users.LoginCurrentUserWithEmailAddressAsync();
			Assert.Equal(AccountOutcome.Success, await user.Account.UserData.DownloadAsync(null));
			// "level" was set as the int 7 and is expected to convert back to 7 after passing
			// through the title's string storage.
			Assert.Equal(7, user.Account.UserData.GetAndConvertValue<int>("level"));
			Assert.Equal("forest", user.Account.UserData.GetJson<Save>("save").Name);
			Assert.Equal(12, user.Account.Statistics.GetValue("kills"));
		}

		[Fact]
		public async Task PlatformFailureReturnsBeforePlayFab()
		{
			var (client, users, user) = await MakeAsync(steamRunning: false);
			int fired = 0;
			client.OnAuthSuccess += () => fired++;
			client.OnAuthFailure += () => fired++;

			// Steam is off, so the login stops at the platform with SteamNotInitialized.
			Assert.Equal(AccountOutcome.SteamNotInitialized, (await users.LoginCurrentUserWithEmailAddressAsync()).Outcome);
			Assert.Equal(0, fired);
			Assert.False(client.IsLoggedIn);
			Assert.Null(user.Account);
			// No player was created on the title, so the failed login never reached PlayFab.
			Assert.Empty(PlayFabTitleService.Instance.Players);
		}

		[Fact]
		public async Task PlayFabErrorsMapToOutcomes()
		{
			var (client, users, _) = await MakeAsync();
			// Logged out: NotAuthenticated has no outcome of its own.
			Assert.Equal(AccountOutcome.Failure, (await client.RegisterAccountAsync("a@example.com", "alice", "secret1")).Outcome);
			await users.LoginCurrentUserWithEmailAddressAsync();
			// A second player already holds this address, so the next registration hits PlayFab's
			// taken-email error.
			PlayFabTitleService.Instance.Players.Add(new PlayFabTitleService.Player { Email = "taken@example.com" });

			// Codes map first; an InvalidParams error falls to its details, Email before Password.
			Assert.Equal(AccountOutcome.EmailAddressNotAvailable, (await client.RegisterAccountAsync("taken@example.com", "alice", "secret1")).Outcome);
			Assert.Equal(AccountOutcome.InvalidEmailAddress, (await client.RegisterAccountAsync("not-an-email", "alice", "abc")).Outcome);
			// With the address now valid, the same password "abc" gives InvalidPassword, so the
			// previous line's outcome came from Email being checked first.
			Assert.Equal(AccountOutcome.InvalidPassword, (await client.RegisterAccountAsync("a@example.com", "alice", "abc")).Outcome);
		}

		[Fact]
		public async Task VerificationTimesOutUntilAddressConfirmed()
		{
			var (client, users, _) = await MakeAsync();
			await users.LoginCurrentUserWithEmailAddressAsync();
			// Null means the verification email was sent.
			Assert.Null(await client.SendEmailAddressVerificationAsync("a@example.com"));
			// Polling every 0.05 s within a 0.5 s timeout allows about ten checks before the wait
			// gives up.
			TimeSpan interval = TimeSpan.FromSeconds(0.05), timeout = TimeSpan.FromSeconds(0.5);

			Assert.Equal(AccountOutcome.EmailAddressNotVerified, (await client.IsEmailAddressVerifiedAsync("a@example.com")).Outcome);
			// Snapshot of the steps already pending, so the check after the timeout only looks at
			// steps the wait itself added.
			Func<bool>[] before = Frames.Pending();
			// Frames.Pump drives the wait, and its return is the wait's result; the address is
			// still unconfirmed, so the full 0.5 s runs out.
			Assert.Equal(AccountOutcome.EmailVerificationTimeout, Frames.Pump(client.WaitForEmailAddressVerificationAsync("a@example.com", interval, timeout)).Outcome);
			// The timed-out wait stops polling: once an interval has passed, none of its steps is left.
			Frames.Run(10);
			Assert.Empty(Frames.Pending().Except(before));
			PlayFabTitleService.Instance.ConfirmContactEmail("a@example.com");
			// The address is confirmed now, so the same wait ends with null, meaning verified,
			// before the timeout.
			Assert.Null(Frames.Pump(client.WaitForEmailAddressVerificationAsync("a@example.com", interval, timeout)));
		}

		[Fact]
		public async Task UploadSkipsKeysWithoutLocalValueAndEmptyValuesAreAbsent()
		{
			var (_, users, user) = await MakeAsync();
			var player = SeedPlayer();
			// One key gets an empty value and the other malformed JSON, to check how each reads
			// after sign-in.
			player.UserData["level"] = "";
			player.UserData["save"] = "{broken";
			await users.LoginCurrentUserWithEmailAddressAsync();
			var data = user.Account.UserData;

			// An empty stored value counts as absent, not as an empty string.
			Assert.False(data.TryGetValue("level", out _));
			Assert.Equal(3, data.GetAndConvertValue("level", 3));
			// The malformed JSON yields the given default object instead of throwing.
			Assert.Equal("default", data.GetJson("save", new Save { Name = "default" }).Name);
			data.SetValue("new", "x");
			user.Account.Statistics.SetValue("kills", 1);
			// "unknown" has no local value and is skipped, as "deaths" is for statistics below.
			await data.UploadAsync(new List<string> { "new", "unknown" });
			await user.Account.Statistics.UploadAsync(new List<string> { "kills", "deaths" });
			// The seeded keys keep their values, "new" is added and "unknown" never reaches the
			// title.
			Assert.Equal(new[] { "level", "save", "new" }, player.UserData.Keys);
			Assert.Equal(new[] { "kills" }, player.Statistics.Keys);
		}
	}
}
