// Stand-in for Utf8Json's JsonSerializer (not the real package): JSON text is written and read by
// Newtonsoft.Json, with the resolver's formatters bridged in as converters.
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Utf8Json
{
    public static class JsonSerializer
    {
        /// <summary>
        /// Writes a value as JSON; a value whose type the resolver has a formatter for is written by
        /// that formatter, any other as Newtonsoft writes it.
        /// </summary>
        public static string ToJsonString(object value, IJsonFormatterResolver resolver, bool prettyPrint)
        {
            return JsonConvert.SerializeObject(value, prettyPrint ? Formatting.Indented : Formatting.None, Settings(resolver));
        }

        /// <summary>
        /// Reads JSON text as T; text that is not JSON or does not fit T throws JsonParsingException.
        /// </summary>
        public static T Deserialize<T>(string json, IJsonFormatterResolver resolver)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json, Settings(resolver));
            }
            catch (JsonException e)
            {
                throw new JsonParsingException(e.Message, e);
            }
        }

        private static readonly ConditionalWeakTable<IJsonFormatterResolver, JsonSerializerSettings> _settings = new();

        /// <summary>
        /// One settings object per resolver, so Newtonsoft builds each type's contract once.
        /// </summary>
        private static JsonSerializerSettings Settings(IJsonFormatterResolver resolver)
        {
            return _settings.GetValue(resolver, r => new JsonSerializerSettings { ContractResolver = new FormatterContractResolver(r) });
        }

        private sealed class FormatterContractResolver : DefaultContractResolver
        {
            private readonly IJsonFormatterResolver _resolver;

            public FormatterContractResolver(IJsonFormatterResolver resolver)
            {
                _resolver = resolver;
            }

            protected override JsonConverter ResolveContractConverter(Type objectType)
            {
                object formatter = typeof(IJsonFormatterResolver).GetMethod(nameof(IJsonFormatterResolver.GetFormatter))
                    .MakeGenericMethod(objectType).Invoke(_resolver, null);
                return formatter == null
                    ? base.ResolveContractConverter(objectType)
                    : (JsonConverter)Activator.CreateInstance(typeof(FormatterConverter<>).MakeGenericType(objectType), formatter);
            }
        }

        /// <summary>
        /// Writes through a formatter; formatters only write, so values of its type are read as
        /// Newtonsoft reads them (CanRead is false and ReadJson is never called).
        /// </summary>
        private sealed class FormatterConverter<T> : JsonConverter
        {
            private readonly IJsonFormatter<T> _formatter;

            public FormatterConverter(IJsonFormatter<T> formatter)
            {
                _formatter = formatter;
            }

            public override bool CanRead => false;

            public override bool CanConvert(Type objectType) => typeof(T).IsAssignableFrom(objectType);

            public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer) => _formatter.Serialize(writer, (T)value);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
            {
                throw new NotSupportedException("JSON formatters only write.");
            }
        }
    }
}
