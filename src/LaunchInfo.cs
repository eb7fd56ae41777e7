namespace LoG
{
	/// <summary>
	/// Describes how the program was launched; made and bound by the commandlet loader.
	/// </summary>
	public class LaunchInfo
	{
	}
}
