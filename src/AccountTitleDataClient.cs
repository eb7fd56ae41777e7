/*
 * Title data that starts from a supplied dictionary and can be refreshed from PlayFab.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using LoG.Core.Injection;
using PlayFab.ClientModels;

namespace LoG
{
	public sealed class AccountTitleDataClient : AccountTitleData
	{
		[InjectField] private PlayFabAsyncClientAPI  _api;

		public AccountTitleDataClient(Dictionary<string, string> titleData)
		{
			SetData(titleData, true);
		}


		public override async UniTask<AccountOutcome> DownloadAsync(List<string> keys)
		{
			GetTitleDataRequest request = new GetTitleDataRequest { Keys = keys };
			(GetTitleDataResult result, PlayFab.PlayFabError error) = await _api.GetTitleDataAsync(request);
			if (error != null) return error.ToLogMessage(_log);

			// The flag is true when no key list was given, which is the same value the constructor
			// passes for its full initial set; with a key list it is false.
			SetData(result.Data, keys == null);
			return AccountOutcome.Success;
		}
	}
}
