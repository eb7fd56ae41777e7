using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace LoG
{
	/// <summary>Interface for writing data values to cloud storage.</summary>
	/// <typeparam name="T">The type of data value being written.</typeparam>
	public interface IAccountDataWriter<T>
	{
		/// <summary>
		/// Assigns a data value to the given key.
		/// This function does not modify the cloud data. You must call UploadAsync() to upload all queued local changes.
		/// </summary>
		/// <param name="key">The key to assign the data to.</param>
		/// <param name="value">The data to assign.</param>
		public void SetValue(string key, T value);

		/// <summary>
		/// Uploads all queued local modifications to cloud storage.
		/// These modifications are queued through calls to the SetValue() function.
		/// </summary>
		/// <param name="keys">The keys to upload.</param>
		/// <returns>The outcome of this operation.</returns>
		public UniTask<AccountOutcome> UploadAsync(List<string> keys);
	}
}
