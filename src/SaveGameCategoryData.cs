/*
 * Holds one save category's values in five typed maps keyed by the hash of a string key, and
 * writes them to or reads them from a stream in a length-prefixed, protobuf-style layout. Setters
 * and clears mark the object dirty, and SaveGameStream checks IsDirty to decide whether to write
 * it. SaveGameStream also takes Semaphore around each load and save. SerializeAsync writes a
 * 4-byte length placeholder, a type id, one record per map and the version, and then back-fills
 * the length. DeserializeAsync reads the same header to find where the record ends and then
 * decodes fields until that limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Cysharp.Threading.Tasks;
using SilentOrbit.ProtocolBuffers;
using UnityEngine;

namespace LoG
{
    [ProtoSerialize]
    public class SaveGameCategoryData
    {
        /// <summary>
        /// Not serialized. Every mutation here sets it, and only the saver resets it after a
        /// successful write; deserializing does not change it.
        /// </summary>
        public bool IsDirty { get; set; }

        [ProtoSerialize]
        public int Version { get; private set; } = 0;

        [ProtoSerialize]
        private Dictionary<int, float> _floatValues = new();

        [ProtoSerialize]
        public Dictionary<int, int> _intValues = new();

        [ProtoSerialize]
        public Dictionary<int, bool> _boolValues = new();

        [ProtoSerialize]
        public Dictionary<int, string> _stringValues = new();

        [ProtoSerialize]
        public Dictionary<int, byte[]> _byteArrayValues = new();
        
        /// <summary>
        /// Empties all five maps but leaves Version unchanged, and marks the object dirty so the
        /// emptied state is written on the next save.
        /// </summary>
        public void Clear()
        {
            _floatValues.Clear();
            _intValues.Clear();
            _boolValues.Clear();
            _stringValues.Clear();
            _byteArrayValues.Clear();
            IsDirty = true;
        }

        /// <summary>
        /// Wipes the data and stamps the given version, so the next save records the new version
        /// number.
        /// </summary>
        public void Clear(int version)
        {
            Clear();
            Version = version;
        }

        /// <summary>
        /// Removes the hashed key from every map, so a key used with several types loses all of
        /// them; the object is marked dirty even when nothing was removed.
        /// </summary>
        public void ClearKey(string key)
        {
            int id = Animator.StringToHash(key);
            _floatValues.Remove(id);
            _intValues.Remove(id);
            _boolValues.Remove(id);
            _stringValues.Remove(id);
            _byteArrayValues.Remove(id);
            IsDirty = true;
        }

        /// <summary>
        /// Checks all five maps, so it is true if the key was set with any type. It is the only way
        /// to tell a missing key from one stored with a default value such as 0 or false.
        /// </summary>
        public bool KeyExists(string key)
        {
            int id = Animator.StringToHash(key);
            return _floatValues.ContainsKey(id) || _intValues.ContainsKey(id) || _boolValues.ContainsKey(id) ||
                   _stringValues.ContainsKey(id) || _byteArrayValues.ContainsKey(id);
        }

        public void SetFloat(string key, float value) => SetValue(_floatValues, key, value);
        public float GetFloat(string key) => GetValue(_floatValues, key);
        public float GetFloat(string key, float defaultValue) => GetValue(_floatValues, key, defaultValue);

        public void SetInt(string key, int value) => SetValue(_intValues, key, value);
        public int GetInt(string key) => GetValue(_intValues, key);
        public int GetInt(string key, int defaultValue) => GetValue(_intValues, key, defaultValue);

        public void SetBool(string key, bool value) => SetValue(_boolValues, key, value);
        public bool GetBool(string key) => GetValue(_boolValues, key);
        public bool GetBool(string key, bool defaultValue) => GetValue(_boolValues, key, defaultValue);

        public void SetString(string key, string value) => SetValue(_stringValues, key, value);
        public string GetString(string key) => GetValue(_stringValues, key);
        public string GetString(string key, string defaultValue) => GetValue(_stringValues, key, defaultValue);

        public void SetByteArray(string key, byte[] value) => SetValue(_byteArrayValues, key, value);
        public byte[] GetByteArray(string key) => GetValue(_byteArrayValues, key);
        public byte[] GetByteArray(string key, byte[] defaultValue) => GetValue(_byteArrayValues, key, defaultValue);

        /// <summary>
        /// The key is reduced to Animator.StringToHash, so two strings with the same hash share one
        /// slot and the string itself is never stored; the indexer overwrites any previous value.
        /// </summary>
        private void SetValue<T>(Dictionary<int, T> values, string key, T value)
        {
            int id = Animator.StringToHash(key);
            values[id] = value;
            IsDirty = true;
        }

        /// <summary>
        /// Returns default(T) when the key is absent: 0, false or null depending on the map.
        /// </summary>
        private T GetValue<T>(Dictionary<int, T> values, string key)
        {
            int id = Animator.StringToHash(key);
            values.TryGetValue(id, out var data);
            return data;
        }

        /// <summary>
        /// Returns defaultValue only when the key is absent; a stored value equal to the type
        /// default still wins.
        /// </summary>
        private T GetValue<T>(Dictionary<int, T> values, string key, T defaultValue)
        {
            int id = Animator.StringToHash(key);
            if (!values.TryGetValue(id, out var data))
                data = defaultValue;
            return data;
        }

        /// <summary>
        /// Allows one holder at a time. SaveGameStream takes it around loading and saving, but the
        /// getters and setters here do not.
        /// </summary>
        public SemaphoreSlim Semaphore = new(1);

        /// <summary>
        /// Reads the header and builds an instance of whatever type ProtocolParser.CreateInstance
        /// maps the type id to, then casts it; a type id for another class makes the cast fail.
        /// </summary>
        public static async UniTask<SaveGameCategoryData> DeserializeClassAsync(Stream stream)
        {
            long startPos = stream.Position;
            // The length counts from startPos and includes these 4 prefix bytes, matching how
            // SerializeAsync back-fills it, so startPos + length is the first byte after the
            // record.
            uint length = await StreamExtensions.ReadUIntAsync(stream);
            long limit = startPos + length;
            // Skips the key byte that precedes the type id, which SerializeAsync writes as 8,
            // field 1 as a varint.
            await StreamExtensions.ReadByteAsync(stream);
            uint typeId = await ProtocolParser.ReadUInt32Async(stream);
            var instance = (SaveGameCategoryData)ProtocolParser.CreateInstance(typeId);
            return await instance.DeserializeAsync(stream, limit);
        }

        /// <summary>
        /// Handles the header the same way as DeserializeClassAsync, but fills this instance and
        /// discards the type id instead of creating a new object.
        /// </summary>
        public async UniTask<SaveGameCategoryData> DeserializeAsync(Stream stream)
        {
            long startPos = stream.Position;
            uint length = await StreamExtensions.ReadUIntAsync(stream);
            long limit = startPos + length;
            await StreamExtensions.ReadByteAsync(stream);
            await ProtocolParser.ReadUInt32Async(stream);
            return await DeserializeAsync(stream, limit);
        }

        /// <summary>
        /// Reads tagged fields until the stream reaches limit. Entries are merged into the existing
        /// maps without clearing them first, so keys already present and absent from the stream
        /// survive.
        /// </summary>
        protected virtual async UniTask<SaveGameCategoryData> DeserializeAsync(Stream stream, long limit)
        {
            while (true)
            {
                if (stream.Position >= limit)
                {
                    // Landing exactly on limit ends the record; overshooting means a field ran
                    // past the length given in the prefix.
                    if (stream.Position == limit)
                        break;
                    throw new ProtocolBufferException("Read past max limit");
                }

                int keyByte = await StreamExtensions.ReadByteAsync(stream);
                if (keyByte == -1)
                    throw new EndOfStreamException();

                // Each case is a protobuf key byte, (field << 3) | wire type: 18 is field 2 with
                // wire type 2, and so on up to 50 for field 6, while 56 is field 7 as a varint.
                // Each map is written as a count followed by that many id/value pairs.
                switch (keyByte)
                {
                    case 18:
                    {
                        int count = (int)await ProtocolParser.ReadUInt32Async(stream);
                        _floatValues ??= new Dictionary<int, float>(count);
                        for (int i = 0; i < count; i++)
                        {
                            int id = (int)await ProtocolParser.ReadUInt64Async(stream);
                            _floatValues[id] = await ProtocolParser.ReadSingleAsync(stream);
                        }
                        continue;
                    }
                    case 26:
                    {
                        int count = (int)await ProtocolParser.ReadUInt32Async(stream);
                        _intValues ??= new Dictionary<int, int>(count);
                        for (int i = 0; i < count; i++)
                        {
                            int id = (int)await ProtocolParser.ReadUInt64Async(stream);
                            // Ints are written as ulong casts, so a negative value such as -1
                            // travels as 0xFFFFFFFFFFFFFFFF and the (int) cast truncates it back
                            // to -1; hashed ids are handled the same way.
                            _intValues[id] = (int)await ProtocolParser.ReadUInt64Async(stream);
                        }
                        continue;
                    }
                    case 34:
                    {
                        int count = (int)await ProtocolParser.ReadUInt32Async(stream);
                        _boolValues ??= new Dictionary<int, bool>(count);
                        for (int i = 0; i < count; i++)
                        {
                            int id = (int)await ProtocolParser.ReadUInt64Async(stream);
                            _boolValues[id] = await ProtocolParser.ReadBoolAsync(stream);
                        }
                        continue;
                    }
                    case 42:
                    {
                        int count = (int)await ProtocolParser.ReadUInt32Async(stream);
                        _stringValues ??= new Dictionary<int, string>(count);
                        for (int i = 0; i < count; i++)
                        {
                            int id = (int)await ProtocolParser.ReadUInt64Async(stream);
                            _stringValues[id] = await ProtocolParser.ReadStringAsync(stream);
                        }
                        continue;
                    }
                    case 50:
                    {
                        int count = (int)await ProtocolParser.ReadUInt32Async(stream);
                        _byteArrayValues ??= new Dictionary<int, byte[]>(count);
                        for (int i = 0; i < count; i++)
                        {
                            int id = (int)await ProtocolParser.ReadUInt64Async(stream);
                            _byteArrayValues[id] = await ProtocolParser.ReadBytesAsync(stream);
                        }
                        continue;
                    }
                    case 56:
                        Version = (int)await ProtocolParser.ReadUInt64Async(stream);
                        continue;
                }

                // Any key byte not matched above is decoded as a full key and its value is
                // skipped, so unknown fields are ignored; field 0 can only come from corrupted
                // data.
                var key = await ProtocolParser.ReadKeyAsync((byte)keyByte, stream);
                if (key.Field == 0)
                    throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                await ProtocolParser.SkipKeyAsync(stream, key);
            }
            return this;
        }

        /// <summary>
        /// Field numbers and wire formats here must stay in step with the switch in
        /// DeserializeAsync.
        /// </summary>
        public virtual async UniTask SerializeAsync(Stream stream)
        {
            long startPos = stream.Position;
            // Reserves room for the length prefix, which is filled in once the end position is
            // known; the stream must support seeking.
            stream.Position += 4;
            await StreamExtensions.WriteByteAsync(stream, 8);
            // The type id lets DeserializeClassAsync pick the class to instantiate.
            await ProtocolParser.WriteUInt32Async(stream, ProtocolParser.CalculateTypeId(typeof(SaveGameCategoryData)));

            // A null map is omitted entirely, but an empty map is still written as its key byte
            // plus a count of 0.
            if (_floatValues != null)
            {
                await StreamExtensions.WriteByteAsync(stream, 18);
                await ProtocolParser.WriteUInt32Async(stream, (uint)_floatValues.Count);
                foreach (var pair in _floatValues)
                {
                    await ProtocolParser.WriteUInt64Async(stream, (ulong)pair.Key);
                    await ProtocolParser.WriteSingleAsync(stream, pair.Value);
                }
            }

            if (_intValues != null)
            {
                await StreamExtensions.WriteByteAsync(stream, 26);
                await ProtocolParser.WriteUInt32Async(stream, (uint)_intValues.Count);
                foreach (var pair in _intValues)
                {
                    await ProtocolParser.WriteUInt64Async(stream, (ulong)pair.Key);
                    await ProtocolParser.WriteUInt64Async(stream, (ulong)pair.Value);
                }
            }

            if (_boolValues != null)
            {
                await StreamExtensions.WriteByteAsync(stream, 34);
                await ProtocolParser.WriteUInt32Async(stream, (uint)_boolValues.Count);
                foreach (var pair in _boolValues)
                {
                    await ProtocolParser.WriteUInt64Async(stream, (ulong)pair.Key);
                    await ProtocolParser.WriteBoolAsync(stream, pair.Value);
                }
            }

            if (_stringValues != null)
            {
                await StreamExtensions.WriteByteAsync(stream, 42);
                await ProtocolParser.WriteUInt32Async(stream, (uint)_stringValues.Count);
                foreach (var pair in _stringValues)
                {
                    await ProtocolParser.WriteUInt64Async(stream, (ulong)pair.Key);
                    // Strings are stored as length-prefixed UTF-8 bytes, so values must not be
                    // null, since GetBytes throws on null.
                    await ProtocolParser.WriteBytesAsync(stream, Encoding.UTF8.GetBytes(pair.Value));
                }
            }

            if (_byteArrayValues != null)
            {
                await StreamExtensions.WriteByteAsync(stream, 50);
                await ProtocolParser.WriteUInt32Async(stream, (uint)_byteArrayValues.Count);
                foreach (var pair in _byteArrayValues)
                {
                    await ProtocolParser.WriteUInt64Async(stream, (ulong)pair.Key);
                    await ProtocolParser.WriteBytesAsync(stream, pair.Value);
                }
            }

            // Version is written last, after all the maps.
            await StreamExtensions.WriteByteAsync(stream, 56);
            await ProtocolParser.WriteUInt64Async(stream, (ulong)Version);

            // The length is endPos - startPos: a record spanning bytes 100 to 160 gets length 60,
            // which includes the 4-byte prefix. The position is then restored to endPos so callers
            // can keep writing after the record.
            long endPos = stream.Position;
            stream.Position = startPos;
            await StreamExtensions.WriteUIntAsync(stream, (uint)(endPos - startPos));
            stream.Position = endPos;
        }
    }
}
