/*
 * Every static factory returns null and Dispose does nothing, so a using block around one of them
 * runs its body with no timing, profiling or logging.
 */
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace LoG
{
public class Analyser : IDisposable
{
    public void Dispose() { }

    public static Analyser LogTime(string logMessage)
    {
        return null;
    }

    public static Analyser ProfileSamples(string profileName = "")
    {
        return null;
    }

    public static Analyser ProfileAndLog(string profileName = "", string logMessage = "")
    {
        return null;
    }
}
}
