/*
 * Saves and loads the build info as JSON in a file named BuildInfo.json, whose path is resolved
 * against Unity's streaming assets path each time it is used.
 */
using System.IO;
using UnityEngine;

namespace LoG
{
    public static class BuildInfoUtility
    {
        private static string BuildInfoPath => Path.Combine(Application.streamingAssetsPath, BuildInfoName);
        private static string BuildInfoName => "BuildInfo.json";

        public static void WriteToFile(BuildInfo buildInfo, bool prettyPrint = true)
        {
            Json.SerializeToFile(buildInfo, BuildInfoPath, prettyPrint);
        }

        public static BuildInfo Load()
        {
            // A missing file fails right away, with the full path in the exception message.
            if (!File.Exists(BuildInfoPath))
            {
                throw new FileNotFoundException("Could not locate build info file at '" + BuildInfoPath + "'");
            }

            return Json.DeserializeFromFile<BuildInfo>(BuildInfoPath);
        }
    }
}
