/*
 * Serializable audio event that adds nothing to AudioObject's identifier and validity.
 */
namespace LoG
{
	[System.Serializable]
	public class AudioEvent : AudioObject
	{
	}
}
