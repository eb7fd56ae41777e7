namespace LoG
{
	/// <summary>
	/// Holds the config values of a run; made and bound by the commandlet loader.
	/// </summary>
	public class ConfigVarManager
	{
	}
}
