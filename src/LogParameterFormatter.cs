using Newtonsoft.Json;
using Utf8Json;

namespace LoG
{
    /// <summary>
    /// Writes a Log given as a parameter as its PathName, not as an object.
    /// </summary>
    public class LogParameterFormatter : IJsonFormatter<Log>
    {
        public void Serialize(JsonWriter writer, Log value)
        {
            writer.WriteValue(value.PathName);
        }
    }
}
