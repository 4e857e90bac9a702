using System.Collections.Generic;

namespace LanleVan.Framework.DebugConsole
{
	/// <summary>
	/// Contains information about a single command line entry.
	/// </summary>
	class CommandLineInfo
	{
		#region Constructors
		/// <summary>
		/// Constructor. Initializes the CommandLineInfo from the provided cmdline.
		/// </summary>
		/// <param name="cmdline">The cmdline from which to extract information.</param>
		public CommandLineInfo(string cmdline)
			: this()
		{
			Parse(cmdline);
		}

		/// <summary>
		/// Constructor. Creates an empty default CommandLineInfo.
		/// </summary>
		public CommandLineInfo()
		{
			Parameters = new string[0];
		}


		#endregion

		#region Public Methods
		/// <summary>
		/// Returns true if a command was provided with the input string.
		/// </summary>
		public bool HasCommand
		{
			get { return !string.IsNullOrEmpty(Command); }
		}

		/// <summary>
		/// Gets the parsed command.
		/// </summary>
		public string Command
		{
			get;
			protected set;
		}

		/// <summary>
		/// Gets the typed parameters that were parsed from the command line.
		/// </summary>
		public string[] Parameters
		{
			get;
			protected set;
		}

		/// <summary>
		/// Extracts information from cmdline.
		/// </summary>
		/// <param name="cmdline">The command-line string.</param>
		public void Parse(string cmdline)
		{
			// Only trailing whitespace is trimmed. A leading space leaves Command empty, so
			// HasCommand is false.
			string cmdline_ = cmdline.TrimEnd();

			var list = new List<string>();

			int i = 0;


			for (; i < cmdline_.Length; i++)
			{
				if (cmdline_[i] == ' ')
				{
					break;
				}
			}

			// Command is lower-cased, while parameters keep their case.
			Command = cmdline_.Substring(0, i).ToLower();

			if (i == cmdline_.Length)	//No Parameters
				return;

			// Advance past the command and past the space.
			i++;
			// nPrevChar marks where the current parameter starts.
			int nPrevChar = i;

			bool insideQuote = false;
			bool lastParam = false;

			while (i < cmdline_.Length)
			{
				if (cmdline_[i] == '"')
				{
					// A quote opens a quoted parameter only as its first character. A quote inside
					// an unquoted word stays as text.
					if (!insideQuote && i == nPrevChar)
					{
						nPrevChar++;
						insideQuote = true;
						i++;
						continue;
					}
					else if (insideQuote)
					{
						int prev = i - 1;
						// A quote preceded by a backslash is kept as text, and the pair becomes a
						// plain quote when the parameter is cut.
						if (prev > 0 && cmdline_[prev] != '\\')
						{
							lastParam = true;
						}
						else
						{
							i++;
							continue;
						}
					}
				}

				// Each unquoted space ends a parameter, so two spaces in a row give an empty one.
				// For example, set "a b" c yields a b and c.
				if (cmdline_[i] == ' ' && !insideQuote)
				{
					lastParam = true;
				}

				if (lastParam)
				{
					string param = cmdline_.Substring(nPrevChar, i - nPrevChar);
					if (insideQuote)
					{
						param = param.Replace("\\\"", "\"");
						insideQuote = false;
						i++;
					}

					list.Add(param);
					nPrevChar = i + 1;

					lastParam = false;
				}

				i++;
			}


			// Adds the trailing parameter, which has no space after it to close it. With an
			// unclosed quote, this is the rest of the line.
			if (nPrevChar < cmdline_.Length)
				list.Add(cmdline_.Substring(nPrevChar, cmdline_.Length - nPrevChar));	//add last one

			Parameters = list.ToArray();
		}
		#endregion
	}
}
