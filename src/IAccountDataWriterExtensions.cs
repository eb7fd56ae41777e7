/*
 * Write helpers that store every value as a string: convertible values go through ToString and
 * JSON objects through the JSON serializer, the same forms the reader helpers convert back.
 */
using System;
using Utf8Json;

namespace LoG
{
    public static class IAccountDataWriterExtensions
    {
        public static void SetValue<T>(this IAccountDataWriter<string> writer, string key, T value) where T : IConvertible
        {
            var stringValue = value.ToString();
            writer.SetValue(key, stringValue);
        }

        public static void SetValueJson<T>(this IAccountDataWriter<string> writer, string key, T value) where T : IJsonObject
        {
            var jsonValue = Json.SerializeToString(value, false);
            writer.SetValue(key, jsonValue);
        }
    }
}
