using System.Reflection;

namespace LoG
{
	public static class ConfigExtensions
	{
		/// <summary>
		/// The name prefix from the config class's ConfigNamePrefixAttribute, or "" without one.
		/// </summary>
		public static string GetConfigNamePrefix(this Config config)
		{
			return config.GetType().GetCustomAttribute<ConfigNamePrefixAttribute>()?.GetConfigPrefixName() ?? "";
		}
	}
}
