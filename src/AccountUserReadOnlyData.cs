using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace LoG
{
	/// <summary>
	/// The player's data records that only the title can write, kept by the subclass.
	/// </summary>
	public abstract class AccountUserReadOnlyData : IAccountDataReader<string>
	{
		public abstract UniTask<AccountOutcome> DownloadAsync(List<string> keys);
		public abstract bool TryGetValue(string key, out string value);
	}
}
