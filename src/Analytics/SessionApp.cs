/*
 * Concrete session event that adds nothing to the inherited start and end duration tracking.
 */
using Newtonsoft.Json;

namespace LoG.Analytics
{
	[JsonObject (MemberSerialization.OptIn)]
	public class SessionApp : SessionEvent
	{
		public SessionApp() : base() { }
	}
}
