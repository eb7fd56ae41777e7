using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace LoG
{
	/// <summary>Interface for reading data values from cloud storage.</summary>
	/// <typeparam name="T">The type of data value being read.</typeparam>
	public interface IAccountDataReader<T>
	{
		/// <summary>
		/// Downloads data values from cloud storage.
		/// These values can then be read using the TryGetValue() function.
		/// </summary>
		/// <param name="keys">The keys to download.</param>
		/// <returns>The outcome of this operation.</returns>
		public UniTask<AccountOutcome> DownloadAsync(List<string> keys);

		/// <summary>
		/// Attempts to get the value associated with the given key.
		/// The key has to have been downloaded already using the DownloadAsync() function.
		/// </summary>
		/// <param name="key">The key to retrieve a value for.</param>
		/// <param name="value">The resulting value.</param>
		/// <returns>True if the key was found. False otherwise.</returns>
		public bool TryGetValue(string key, out T value);
	}
}
