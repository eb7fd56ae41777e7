/*
 * Class attribute holding a config name; GetConfigPrefixName turns "Audio" into "Config_Audio_".
 */
using System;

namespace LoG
{
	/// <summary>
	/// 配置文件名称前缀
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class ConfigNamePrefixAttribute : Attribute
	{
		private readonly string _configName;

		public ConfigNamePrefixAttribute(string configName)
		{
			_configName = configName;
		}

		public string GetConfigPrefixName()
		{
			return "Config_" + _configName + "_";
		}
	}
}
