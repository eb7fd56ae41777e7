/*
 * Read helpers over a string account-data store: a value is fetched by key and then turned into a
 * typed value by Convert.ChangeType or parsed as JSON. The Try methods report success and fall
 * back to defaultValue, while the Get methods drop that flag and return only the value.
 */
using System;
using Utf8Json;

namespace LoG
{
    public static class IAccountDataReaderExtensions
    {
        public static bool TryGetAndConvertValue<T>(this IAccountDataReader<string> reader,
            string key,
            out T value,
            T defaultValue = default) where T : IConvertible
        {
            if (reader.TryGetValue(key, out var unconvertedValue))
            {
                try
                {
                    // Any conversion failure is caught and gives defaultValue with false: "abc"
                    // into int fails that way, while "42" into int gives 42 and true.
                    value = (T) Convert.ChangeType(unconvertedValue, typeof(T));
                    return true;
                }
                catch (Exception)
                {
                    // Ignored, return false
                }
            }

            value = defaultValue;
            return false;
        }

        public static bool TryGetValueJson<T>(this IAccountDataReader<string> reader,
            string key,
            out T value,
            T defaultValue = default) where T : IJsonObject
        {
            if (reader.TryGetValue(key, out var serializedJson))
            {
                try
                {
                    // Only JsonParsingException is caught here; any other exception thrown while
                    // deserializing reaches the caller.
                    value = Json.Deserialize<T>(serializedJson);
                    return true;
                }
                catch (JsonParsingException)
                {
                    // Ignored, return false
                }
            }

            value = defaultValue;
            return false;
        }

        public static T GetValue<T>(this IAccountDataReader<T> reader, string key)
        {
            // The found flag is ignored, so a missing key returns whatever the reader leaves in
            // its out value.
            reader.TryGetValue(key, out var value);
            return value;
        }

        public static T GetAndConvertValue<T>(this IAccountDataReader<string> reader, string key, T defaultValue = default) where T : IConvertible
        {
            // A missing key and a value that cannot be converted both return defaultValue, and the
            // caller cannot tell them apart.
            reader.TryGetAndConvertValue<T>(key, out var value, defaultValue);
            return value;
        }

        public static T GetJson<T>(this IAccountDataReader<string> reader, string key, T defaultValue = default) where T : IJsonObject
        {
            reader.TryGetValueJson<T>(key, out var value, defaultValue);
            return value;
        }
    }
}
