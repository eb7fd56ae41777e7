/*
 * Parameterless analytics event that carries only the inherited session id, event id and UTC time.
 */
using Newtonsoft.Json;

namespace LoG.Analytics
{
	[JsonObject (MemberSerialization.OptIn)]
	public class SessionAppStart : AnalyticsEvent
	{
		public SessionAppStart() { }
	}
}
