// Stand-in for Utf8Json's formatter interfaces (not the real package): what src/'s resolvers and
// formatters use. Formatters write through Newtonsoft.Json's JsonWriter.
using Newtonsoft.Json;

namespace Utf8Json
{
    public interface IJsonFormatter
    {
    }

    /// <summary>
    /// Writes a value of T (or of a type derived from T) as JSON.
    /// </summary>
    public interface IJsonFormatter<in T> : IJsonFormatter
    {
        void Serialize(JsonWriter writer, T value);
    }

    public interface IJsonFormatterResolver
    {
        /// <summary>
        /// The formatter for T, or null when values of T are written as usual.
        /// </summary>
        IJsonFormatter<T> GetFormatter<T>();
    }
}
