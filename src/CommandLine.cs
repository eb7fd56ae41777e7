using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LoG
{
	/// <summary>
	/// The program's arguments, with more added later; a name such as "-working" is followed by
	/// its value.
	/// </summary>
	public class CommandLine
	{
		private readonly List<string> _args = new List<string>();

		public CommandLine(IEnumerable<string> args = null)
		{
			_args.AddRange(args ?? new string[0]);
		}

		/// <summary>
		/// Appends the arguments of a command-line text; double quotes keep spaces inside one argument.
		/// </summary>
		public void Add(string args)
		{
			if (string.IsNullOrEmpty(args))
			{
				return;
			}

			foreach (Match match in Regex.Matches(args, "\"([^\"]*)\"|(\\S+)"))
			{
				_args.Add(match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value);
			}
		}

		/// <summary>
		/// Answers the argument after the last one named so, unless there is none or it is another name.
		/// </summary>
		public bool TryGetValueString(string name, out string value)
		{
			int index = _args.LastIndexOf(name);
			value = index >= 0 && index + 1 < _args.Count && !_args[index + 1].StartsWith("-") ? _args[index + 1] : null;
			return value != null;
		}
	}
}
