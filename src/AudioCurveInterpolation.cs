/*
 * Names fade curve shapes, each pinned to an explicit integer from 0 through 10.
 */
namespace LoG
{
	public enum AudioCurveInterpolation
	{
		Log3 = 0,
		Sine = 1,
		Log1 = 2,
		InvSCurve = 3,
		Linear = 4,
		SCurve = 5,
		Exp1 = 6,
		SineRecip = 7,
		Exp3 = 8,
		LastFadeCurve = 9,
		Constant = 10
	};
}
