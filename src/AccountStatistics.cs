using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using LoG.Core.Injection;

namespace LoG
{
	/// <summary>
	/// The account's integer statistics by name: read and set locally, synced by the subclass.
	/// </summary>
	public abstract class AccountStatistics : IAccountDataReader<int>, IAccountDataWriter<int>
	{
		[InjectField] protected Log _log;

		protected readonly Dictionary<string, int> _stats;

		protected AccountStatistics(Dictionary<string, int> stats)
		{
			_stats = stats;
		}


		public abstract UniTask<AccountOutcome> DownloadAsync(List<string> keys);
		public abstract UniTask<AccountOutcome> UploadAsync(List<string> keys);

		public bool TryGetValue(string key, out int value)
		{
			return _stats.TryGetValue(key, out value);
		}

		public void SetValue(string key, int value)
		{
			_stats[key] = value;
		}
	}
}
