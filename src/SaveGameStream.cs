/*
 * Keeps one SaveGameCategoryData per SaveGameCategory value and forwards every get, set and clear
 * to it. InitAsync must run first. It creates an entry for every category and loads it when a read
 * stream exists. It resets any category whose stored version fails the check and saves once at the
 * end if any reset happened. SaveAsync writes only dirty categories through GetWriteStream, and
 * both loading and saving hold the category's semaphore.
 */
using System.Collections.Generic;
using System.IO;
using Cysharp.Threading.Tasks;

namespace LoG
{
    public abstract class SaveGameStream : SaveGameCommon, ISaveGame
    {
        private readonly Dictionary<SaveGameCategory, SaveGameCategoryData> _categories = new();
        
        public virtual async UniTask InitAsync()
        {
            bool shouldSave = false;
            foreach (var category in EnumUtility.GetValues<SaveGameCategory>())
            {
                // Reuses an entry left by an earlier InitAsync call, so loading again merges into
                // it.
                _categories.TryGetValue(category, out var categoryData);

                //로드 실패한 경우를 대비하여 다시 할당
                if (categoryData == null)
                    categoryData = new SaveGameCategoryData();
                _categories[category] = categoryData;

                // Held so that a save of the same category cannot run while it is loading. It is
                // released in finally even if deserialization throws, and the exception then
                // leaves InitAsync.
                await categoryData.Semaphore.WaitAsync();
                try
                {
                    using (var stream = GetReadStream(category))
                    {
                        if (stream != null)
                        {
                            await categoryData.DeserializeAsync(stream);
                        }

                        // 세이브 파일 로드, 다른 버전인경우 초기화
                        if (!IsValidVersion(category, categoryData.Version, out var expectedVersion))
                        {
                            // Also reached when no file exists: a new entry has Version 0, so a
                            // category whose attribute says 2 is reset to 2 and, being dirty after
                            // Clear, is written by the SaveAsync below.
                            shouldSave = true;
                            categoryData.Clear(expectedVersion);
                        }
                    }
                }
                finally
                {
                    categoryData.Semaphore.Release();
                }
            }

            // One save covers all categories, but only the dirty ones are written.
            if (shouldSave)
                await SaveAsync();
        }

        /// <summary>
        /// Saves categories one after another; each waits for its own semaphore.
        /// </summary>
        public async UniTask SaveAsync()
        {
            foreach (var pair in _categories)
            {
                await SaveCategoryDataAsync(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// These forwarding members index _categories directly and throw KeyNotFoundException
        /// before InitAsync has filled it.
        /// </summary>
        public bool KeyExists(SaveGameCategory category, string key) => _categories[category].KeyExists(key);

        public void ClearCategory(SaveGameCategory category) => _categories[category].Clear();

        public void ClearKey(SaveGameCategory category, string key) => _categories[category].ClearKey(key);

        #region API

        public string GetString(SaveGameCategory category, string key, string defaultValue) =>
            _categories[category].GetString(key, defaultValue);

        public string GetString(SaveGameCategory category, string key) => _categories[category].GetString(key);

        public void SetString(SaveGameCategory category, string key, string value) =>
            _categories[category].SetString(key, value);

        public int GetInt(SaveGameCategory category, string key, int defaultValue) =>
            _categories[category].GetInt(key, defaultValue);

        public int GetInt(SaveGameCategory category, string key) => _categories[category].GetInt(key);

        public void SetInt(SaveGameCategory category, string key, int value) => _categories[category].SetInt(key, value);

        public float GetFloat(SaveGameCategory category, string key, float defaultValue) =>
            _categories[category].GetFloat(key, defaultValue);

        public float GetFloat(SaveGameCategory category, string key) => _categories[category].GetFloat(key);

        public void SetFloat(SaveGameCategory category, string key, float value) =>
            _categories[category].SetFloat(key, value);

        public bool GetBool(SaveGameCategory category, string key, bool defaultValue) =>
            _categories[category].GetBool(key, defaultValue);

        public bool GetBool(SaveGameCategory category, string key) => _categories[category].GetBool(key);

        public void SetBool(SaveGameCategory category, string key, bool value) =>
            _categories[category].SetBool(key, value);

        public byte[] GetByteArray(SaveGameCategory category, string key, byte[] defaultValue) =>
            _categories[category].GetByteArray(key, defaultValue);

        public byte[] GetByteArray(SaveGameCategory category, string key) => _categories[category].GetByteArray(key);

        public void SetByteArray(SaveGameCategory category, string key, byte[] value) =>
            _categories[category].SetByteArray(key, value);

        #endregion

        #region Helper

        private async UniTask SaveCategoryDataAsync(SaveGameCategory category, SaveGameCategoryData categoryData)
        {
            await categoryData.Semaphore.WaitAsync();
            try
            {
                // Clean categories are skipped, so an unchanged category is not rewritten.
                if (categoryData.IsDirty)
                {
                    using (var stream = GetWriteStream(category))
                    {
                        if (stream != null)
                        {
                            await categoryData.SerializeAsync(stream);
                            // Cleared only after a write succeeds; a null stream or an exception
                            // leaves the category dirty for the next save.
                            categoryData.IsDirty = false;
                        }
                    }
                }
            }
            finally
            {
                categoryData.Semaphore.Release();
            }
        }

        protected abstract Stream GetReadStream(SaveGameCategory category);
        protected abstract Stream GetWriteStream(SaveGameCategory category);

        #endregion
    }
}
