/*
 * Lists the playback states of an audio event, pinned to explicit values 0 through 4.
 */
namespace LoG
{
	public enum AudioEventPlaybackState
	{
		Stopped = 0,
		Playing = 1,
		Paused = 2,
		EndOfEvent = 3,
		EndDuration = 4
	};
}
