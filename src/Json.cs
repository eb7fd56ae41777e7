using System.IO;
using Utf8Json;

namespace LoG
{
    /// <summary>
    /// Writes and reads the game's JSON through AppJsonResolver, so a Log is written as its name
    /// and other values as usual; text that cannot be read throws JsonParsingException.
    /// </summary>
    public static class Json
    {
        private static readonly IJsonFormatterResolver _resolver = new AppJsonResolver();

        public static string SerializeToString(object obj, bool prettyPrint)
        {
            return JsonSerializer.ToJsonString(obj, _resolver, prettyPrint);
        }

        public static void SerializeToFile(object obj, string path, bool prettyPrint)
        {
            File.WriteAllText(path, SerializeToString(obj, prettyPrint));
        }

        public static T Deserialize<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, _resolver);
        }

        public static T DeserializeFromFile<T>(string path)
        {
            return Deserialize<T>(File.ReadAllText(path));
        }
    }
}
