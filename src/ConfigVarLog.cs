/*
 * Keeps a log's trace flag in step with a ConfigVar in both directions. A change to the config
 * updates the log through a weak-delegate subscription, and setting the flag on the log writes it
 * back to the config before the base class applies it.
 */
namespace LoG
{
    public class ConfigVarLog : Log
    {
        ConfigVar _configTraceEnabled;

        /// <summary>
        /// Leaves the config null, so SetTraceEnabled then behaves exactly like the base class.
        /// </summary>
        public ConfigVarLog() { }
        public ConfigVarLog(string name, ConfigVar traceEnabled) : base(name, true)
        {
            _configTraceEnabled = traceEnabled;
            _configTraceEnabled.EventChanged += new WeakEventDelegate<ConfigVar>(OnConfigChanged);
            IsTraceEnabledSelf = _configTraceEnabled.BoolValue;
        }

        ~ConfigVarLog()
        {
            if (_configTraceEnabled != null)
            {
                _configTraceEnabled.EventChanged -= new WeakEventDelegate<ConfigVar>(OnConfigChanged);
            }
        }


        void OnConfigChanged(ConfigVar configVar)
        {
            if (configVar != null)
            {
                IsTraceEnabledSelf = configVar.BoolValue;
            }
        }

        protected override void SetTraceEnabled(bool value)
        {
            if (_configTraceEnabled != null)
            {
                _configTraceEnabled.BoolValue = value;
            }
            base.SetTraceEnabled(value);
        }
    }
}
