/*
 * Trophy grades numbered 0 to 3 in declaration order, with Platinum last.
 */
namespace LoG
{
	#pragma warning disable 1591
	public enum PS4TrophyGrade
	{
		Gold,
		Silver,
		Bronze,
		Platinum,
	}
	#pragma warning restore 1591
}
