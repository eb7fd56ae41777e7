/*
 * Read-only counterpart of the user data client: records come from PlayFab's read-only user data
 * and are only downloaded and read, with no local changes and no upload.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using LoG.Core.Injection;
using PlayFab.ClientModels;

namespace LoG
{
	public sealed class AccountUserReadOnlyDataClient : AccountUserReadOnlyData
	{
		[InjectField] private PlayFabAsyncClientAPI  _api;
		[InjectField] private Log                    _log;

		private Dictionary<string, UserDataRecord> _records;

		public AccountUserReadOnlyDataClient([NotNull] Dictionary<string, UserDataRecord> records)
		{
			_records = records;
		}


		public override async UniTask<AccountOutcome> DownloadAsync(List<string> keys)
		{
			// Null keys mean the keys already held; a full download then replaces the dictionary,
			// while a key list merges the returned records into it.
			GetUserDataRequest request = new GetUserDataRequest { Keys = keys ?? _records.Keys.ToList() };
			(GetUserDataResult result, PlayFab.PlayFabError error) = await _api.GetUserReadOnlyDataAsync(request);

			if (error != null) return error.ToLogMessage(_log);

			if (keys == null)
			{
				_records = result.Data;
			}
			else
			{
				foreach (var pair in result.Data)
				{
					_records[pair.Key] = pair.Value;
				}
			}

			return AccountOutcome.Success;
		}

		public override bool TryGetValue(string key, out string value)
		{
			if (_records.TryGetValue(key, out var record))
			{
				// Empty or null values are reported as missing.
				if (!string.IsNullOrEmpty(record.Value))
				{
					value = record.Value;
					return true;
				}
			}

			value = null;
			return false;
		}
	}
}
