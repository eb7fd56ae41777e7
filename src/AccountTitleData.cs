using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using LoG.Core.Injection;

namespace LoG
{
	/// <summary>
	/// The title's data as the account last downloaded it; read-only for players.
	/// </summary>
	public abstract class AccountTitleData : IAccountDataReader<string>
	{
		[InjectField] protected Log _log;

		private readonly Dictionary<string, string> _data = new Dictionary<string, string>();


		public abstract UniTask<AccountOutcome> DownloadAsync(List<string> keys);

		public bool TryGetValue(string key, out string value)
		{
			return _data.TryGetValue(key, out value);
		}

		/// <summary>
		/// With replaceAll the data becomes exactly the given entries; otherwise they are merged
		/// in, keeping keys not given.
		/// </summary>
		protected void SetData(Dictionary<string, string> data, bool replaceAll)
		{
			if (replaceAll) _data.Clear();

			foreach (var pair in data)
			{
				_data[pair.Key] = pair.Value;
			}
		}
	}
}
