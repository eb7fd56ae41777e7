/*
 * Keeps the player's integer statistics in the inherited _stats dictionary and syncs selected
 * names with PlayFab: DownloadAsync copies the returned values in, and UploadAsync sends the local
 * values for the given names.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using LoG.Core.Injection;
using PlayFab.ClientModels;

namespace LoG
{
	public sealed class AccountStatisticsClient : AccountStatistics
	{
		[InjectField] private PlayFabAsyncClientAPI  _api;

		/// <summary>
		/// Builds the initial dictionary from the statistics list; a duplicate statistic name makes
		/// Dictionary.Add throw.
		/// </summary>
		public AccountStatisticsClient(List<StatisticValue> stats) : base(ConvertValuesToDictionary(stats)) { }

		public override async UniTask<AccountOutcome> DownloadAsync(List<string> keys)
		{
			GetPlayerStatisticsRequest request = new GetPlayerStatisticsRequest { StatisticNames = keys };
			(GetPlayerStatisticsResult result, PlayFab.PlayFabError error) = await _api.GetPlayerStatisticAsync(request);
			if (error != null) return error.ToLogMessage(_log);

			foreach (StatisticValue statValue in result.Statistics)
			{
				// Overwrites or adds each returned value; names that are not returned keep their
				// local value.
				_stats[statValue.StatisticName] = statValue.Value;
			}

			return AccountOutcome.Success;
		}

		public override async UniTask<AccountOutcome> UploadAsync(List<string> keys)
		{
			var updateStats = new List<StatisticUpdate>(keys.Count);
			foreach (string key in keys)
			{
				// Names with no local value are skipped, so an upload may send fewer statistics
				// than requested, or none.
				if (_stats.TryGetValue(key, out int value))
				{
					StatisticUpdate statUpdate = new StatisticUpdate { StatisticName = key, Value = value };
					updateStats.Add(statUpdate);
				}
			}

			UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest { Statistics = updateStats };
			(UpdatePlayerStatisticsResult result, PlayFab.PlayFabError error) = await _api.UpdatePlayerStatisticAsync(request);

			return error != null ? error.ToLogMessage(_log) : AccountOutcome.Success;
		}


		private static Dictionary<string, int> ConvertValuesToDictionary(List<StatisticValue> values)
		{
			var dictionary = new Dictionary<string, int>(values.Count);
			foreach (StatisticValue value in values)
			{
				dictionary.Add(value.StatisticName, value.Value);
			}

			return dictionary;
		}
	}
}
