/*
 * Holds the player's editable PlayFab user data as records keyed by name. Records are changed
 * locally through SetValue and synced with UploadAsync and DownloadAsync, where a null key list
 * means every record.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using LoG.Core.Injection;
using PlayFab.ClientModels;

namespace LoG
{
	public sealed class AccountUserDataClient : AccountUserData
	{
		[InjectField] private PlayFabAsyncClientAPI  _api;
		[InjectField] private Log                    _log;

		private Dictionary<string, UserDataRecord> _records;

		public AccountUserDataClient([NotNull] Dictionary<string, UserDataRecord> records)
		{
			// Keeps the caller's dictionary itself, so changes made here are seen through that
			// reference until a full download replaces it.
			_records = records;
		}


		public override void SetValue(string key, string value)
		{
			// An existing key is changed in place; a new key gets a record of its own.
			if (_records.ContainsKey(key))
			{
				_records[key].Value = value;
			}
			else
			{
				_records[key] = new UserDataRecord { Value = value };
			}
		}

		public override async UniTask<AccountOutcome> UploadAsync(List<string> keys)
		{
			// Prepare user data by going through the keys and adding what exists to the dictionary
			//
			Dictionary<string, string> userData;
			// Null keys upload every local record; otherwise only the requested keys that exist
			// locally are sent.
			if (keys == null)
			{
				userData = new Dictionary<string, string>(_records.Count);

				foreach (var pair in _records)
				{
					userData.Add(pair.Key, pair.Value.Value);
				}
			}
			else
			{
				userData = new Dictionary<string, string>(keys.Count);

				foreach (var key in keys)
				{
					if (_records.TryGetValue(key, out var record))
					{
						userData.Add(key, record.Value);
					}
				}
			}

			UpdateUserDataRequest request = new UpdateUserDataRequest { Data = userData };
			(UpdateUserDataResult result, PlayFab.PlayFabError error) = await _api.UpdateUserDataAsync(request);

			return error != null ? error.ToLogMessage(_log) : AccountOutcome.Success;
		}

		public override async UniTask<AccountOutcome> DownloadAsync(List<string> keys)
		{
			// With no key list, this requests the keys currently held, so an empty local set
			// requests an empty list.
			GetUserDataRequest request = new GetUserDataRequest { Keys = keys ?? _records.Keys.ToList() };
			(GetUserDataResult result, PlayFab.PlayFabError error) = await _api.GetUserDataAsync(request);

			if (error != null) return error.ToLogMessage(_log);

			if (keys == null)
			{
				// A full download replaces the whole dictionary, so local records absent from the
				// result are dropped.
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
				// A record with a null or empty value counts as missing.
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
