using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace LoG
{
	/// <summary>
	/// The player's writable data records, kept and synced by the subclass.
	/// </summary>
	public abstract class AccountUserData : IAccountDataReader<string>, IAccountDataWriter<string>
	{
		public abstract UniTask<AccountOutcome> DownloadAsync(List<string> keys);
		public abstract bool TryGetValue(string key, out string value);
		public abstract void SetValue(string key, string value);
		public abstract UniTask<AccountOutcome> UploadAsync(List<string> keys);
	}
}
