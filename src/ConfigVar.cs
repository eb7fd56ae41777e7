namespace LoG
{
	/// <summary>
	/// A config value that tells its listeners when it changes.
	/// </summary>
	public class ConfigVar
	{
		public WeakEvent<ConfigVar> EventChanged;

		private bool _boolValue;

		public ConfigVar(bool boolValue = false)
		{
			_boolValue = boolValue;
		}

		/// <summary>
		/// Raises EventChanged only when the value changes.
		/// </summary>
		public bool BoolValue
		{
			get => _boolValue;
			set
			{
				if (_boolValue != value)
				{
					_boolValue = value;
					EventChanged.Raise(this);
				}
			}
		}
	}
}
