/*
 * Static analytics settings: the namespace root, a GUID session id created on first use of the
 * class, and the commit interval in seconds.
 */
using System;

namespace LoG.Analytics
{
    public static class AnalyticsEventSettings
    {
        public static string RootNamespace = "custom.LoG";

        public static string SessionId = Guid.NewGuid().ToString();

        public static int CommitIntervalSeconds = 60;
    }
}
