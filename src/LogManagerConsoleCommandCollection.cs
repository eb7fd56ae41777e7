/*
 * Registers four console commands on the injected LogManager: listing logs with their trace state,
 * switching one log's own trace flag on or off by name, and clearing the first exception shown on
 * screen. The commands are added after base initialization, and _parent must be injected before
 * any of them runs.
 */
using LoG.Core.Injection;
using UnityEngine;

namespace LoG
{
    public class LogManagerConsoleCommandCollection : ConsoleCommandCollection
    {
        [InjectField] LogManager _parent = null;
        
        public override void Initialize()
        {
            base.Initialize();
            AddCommand("log.logs", CmdLogs, "Show log names");
            AddCommand("log.enable", CmdLogEnable, "Enable a log");
            AddCommand("log.disable", CmdLogDisable, "Disable a log");
            AddCommand("log.clear_error", CmdClearError, "Clear error");
        }

        void CmdLogs(string[] args)
        {
            foreach (Log log in _parent.Logs)
            {
                // Writes one console line per log in the manager's list, with its path name and
                // IsTraceEnabled printed as True or False.
                _console.Write(string.Format("{0}, enabled: {1}", log.PathName, log.IsTraceEnabled ));
            }
        }

        public void CmdLogEnable(string[] args)
        {
            // Exactly one argument, the log name, is required; any other count does nothing and
            // prints nothing.
            if (args.Length == 1)
            {
                string name = args[0];
                Log l = _parent.FindLog( name );
                if (l != null)
                {
                    // Writes IsTraceEnabledSelf, while CmdLogs prints IsTraceEnabled, a separate
                    // property of Log.
                    l.IsTraceEnabledSelf = true;
                    _console.Write("Log enabled: " + name);
                }
                else
                {
                    _console.Write("Log not found: " + name);
                }
            }
        }

        public void CmdLogDisable(string[] args)
        {
            if (args.Length == 1)
            {
                string name = args[0];
                Log l = _parent.FindLog(name);
                if (l != null)
                {
                    l.IsTraceEnabledSelf = false;
                    _console.Write("Log disabled: " + name);
                }
                else
                {
                    _console.Write("Log not found: " + name);
                }
            }
        }

        public void CmdClearError(string[] args)
        {
            _parent.ClearFirstExceptionOnScreen();
        }
    }
}
