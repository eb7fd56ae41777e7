/*
 * Unknown is set to -1, so SCEE and SCEA take 0 and 1.
 */
namespace LoG
{
	#pragma warning disable 1591
	public enum PS4SKURegion
	{
		Unknown = -1,
		SCEE,
		SCEA
	}
	#pragma warning restore 1591
}
