/*
 * Callback that receives a playing id, a channel index and a float sample buffer, and returns a
 * bool.
 */
namespace LoG
{
    public delegate bool AudioSamplesDelegate(uint playingID, uint channelIndex, float[] samples);
}
