using Cysharp.Threading.Tasks;

namespace LoG
{
	/// <summary>Interface for the alphakit save game system.</summary>
	public interface ISaveGame
	{
		/// <summary>
		/// Initializes the save game system.
		/// Checks for existing save data and loads it if present.
		/// Verifies data integrity.
		/// </summary>
		public UniTask InitAsync();

		/// <summary>
		/// Initiates a manual save to disc.
		/// Writes all cached data to disk.
		/// </summary>
		public UniTask SaveAsync();

		/// <summary>
		/// Determines if a given key exists in the save game.
		/// </summary>
		/// <param name="category">The category to search.</param>
		/// <param name="key">The key to seek.</param>
		/// <returns>True if the key was found in the given category. False otherwise.</returns>
		public bool KeyExists(SaveGameCategory category, string key);

		/// <summary>
		/// Clears all save data within the given category.
		/// All saved values within the category will be deleted and reset to their defaults.
		/// </summary>
		/// <param name="category">The save game category to clear.</param>
		public void ClearCategory(SaveGameCategory category);

		/// <summary>
		/// Clears the given key value pair from the save game system.
		/// The value within the category will be deleted and reset to its default.
		/// </summary>
		/// <param name="category">The save game category from which to clear the key.</param>
		/// <param name="key">The target key to clear.</param>
		public void ClearKey(SaveGameCategory category, string key);

		/// <summary>
		/// Retrieves the string value of the given key in the given category.
		/// </summary>
		/// <param name="category">The category in which to search.</param>
		/// <param name="key">The key to query.</param>
		/// <param name="defaultValue">The value will be set to this and returned, if category does not exist.</param>
		/// <returns>The string value of the key found.</returns>
		public string GetString(SaveGameCategory category, string key, string defaultValue);

		/// <summary>
		/// Retrieves the string value of the given key in the given category.
		/// </summary>
		/// <param name="category">The category in which to search.</param>
		/// <param name="key">The key to query.</param>
		/// <returns>The string value of the key found.</returns>
		public string GetString(SaveGameCategory category, string key);

		/// <summary>
		/// Sets the given key in the given category to the given string value.
		/// </summary>
		/// <param name="category">The category in which to search.</param>
		/// <param name="key">The key to query.</param>
		/// <param name="value">The string value to set.</param>
		public void SetString(SaveGameCategory category, string key, string value);

		/// <summary>
		/// Retrieves the int value of the given key in the given category.
		/// </summary>
		/// <param name="category">The category in which to search.</param>
		/// <param name="key">The key to query.</param>
		/// <param name="defaultValue">The value will be set to this and returned, if category does not exist.</param>
		/// <returns>The int value of the key found.</returns>
		public int GetInt(SaveGameCategory category, string key, int defaultValue);

		/// <summary>
		/// Retrieves the int value of the given key in the given category.
		/// </summary>
		/// <param name="category">The category in which to search.</param>
		/// <param name="key">The key to query.</param>
		/// <returns>The int value of the key found.</returns>
		public int GetInt(SaveGameCategory category, string key);

		/// <summary>
		/// Sets the given key in the given category to the given int value.
		/// </summary>
		/// <param name="category">The category in which to search.</param>
		/// <param name="key">The key to query.</param>
		/// <param name="value">The int value to set.</param>
		public void SetInt(SaveGameCategory category, string key, int value);

		/// <summary>
		/// Retrieves the float value of the given key in the given category.
		/// </summary>
		/// <param name="category">The category in which to search.</param>
		/// <param name="key">The key to query.</param>
		/// <param name="defaultValue">The value will be set to this and returned, if category does not exist.</param>
		/// <returns>The float value of the key found.</returns>
		public float GetFloat(SaveGameCategory category, string key, float defaultValue);

		/// <summary>
		/// Retrieves the float value of the given key in the given category.
		/// </summary>
		/// <param name="category">The category in which to search.</param>
		/// <param name="key">The key to query.</param>
		/// <returns>The float value of the key found.</returns>
		public float GetFloat(SaveGameCategory category, string key);

		/// <summary>
		/// Sets the given key in the given category to the given float value.
		/// </summary>
		/// <param name="category">The category in which to search.</param>
		/// <param name="key">The key to query.</param>
		/// <param name="value">The float value to set.</param>
		public void SetFloat(SaveGameCategory category, string key, float value);

		/// <summary>
		/// Retrieves the bool value of the given key in the given category.
		/// </summary>
		/// <param name="category">The category in which to search.</param>
		/// <param name="key">The key to query.</param>
		/// <param name="defaultValue">The value will be set to this and returned, if category does not exist.</param>
		/// <returns>The bool value of the key found.</returns>
		public bool GetBool(SaveGameCategory category, string key, bool defaultValue);

		/// <summary>
		/// Retrieves the bool value of the given key in the given category.
		/// </summary>
		/// <param name="category">The category in which to search.</param>
		/// <param name="key">The key to query.</param>
		/// <returns>The bool value of the key found.</returns>
		public bool GetBool(SaveGameCategory category, string key);

		/// <summary>
		/// Sets the given key in the given category to the given bool value.
		/// </summary>
		/// <param name="category">The category in which to search.</param>
		/// <param name="key">The key to query.</param>
		/// <param name="value">The bool value to set.</param>
		public void SetBool(SaveGameCategory category, string key, bool value);

		/// <summary>
		/// Retrieves the byte array value of the given key in the given category.
		/// </summary>
		/// <param name="category">The category in which to search.</param>
		/// <param name="key">The key to query.</param>
		/// <param name="defaultValue">The value will be set to this and returned, if category does not exist.</param>
		/// <returns>The byte array value of the key found.</returns>
		public byte[] GetByteArray(SaveGameCategory category, string key, byte[] defaultValue);

		/// <summary>
		/// Retrieves the byte array value of the given key in the given category.
		/// </summary>
		/// <param name="category">The category in which to search.</param>
		/// <param name="key">The key to query.</param>
		/// <returns>The byte array value of the key found.</returns>
		public byte[] GetByteArray(SaveGameCategory category, string key);

		/// <summary>
		/// Sets the given key in the given category to the given byte array value.
		/// </summary>
		/// <param name="category">The category in which to search.</param>
		/// <param name="key">The key to query.</param>
		/// <param name="value">The byte array value to set.</param>
		public void SetByteArray(SaveGameCategory category, string key, byte[] value);
	}
}
