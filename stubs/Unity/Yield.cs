// Stand-in for Unity's UnityEngine.WaitForSecondsRealtime (not the real engine): the members src/ calls.
namespace UnityEngine
{
	public class WaitForSecondsRealtime
	{
		private readonly float _until;

		public WaitForSecondsRealtime(float time)
		{
			_until = Time.realtimeSinceStartup + time;
		}

		/// <summary>True until that many real seconds have passed since it was made.</summary>
		public bool keepWaiting => Time.realtimeSinceStartup < _until;
	}
}
