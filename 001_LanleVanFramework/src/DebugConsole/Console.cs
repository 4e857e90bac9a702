using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LanleVan.Framework.DebugConsole
{
    /// <summary>
    /// The class with static members that drives the Console.
    /// </summary>
    /// <remarks>
    /// Everything in here should be accessible without explicitly enabling GUI
    /// </remarks>
    public static class Console
    {
        /// <summary>
        /// Used by the static constructor and by ClearAllData; the "maxsize" command can change the
        /// limit at runtime.
        /// </summary>
        private const int DefaultMsgHistorySize = 600;
        private const string NoDocMsg = "No documentation available.";

        /// <summary>
        /// Keys are always stored lower-cased, so lookups must lower-case first. Sorting keeps
        /// "help" output alphabetical.
        /// </summary>
        private static SortedDictionary<string, CallbackInfo> _commands;
        private static List<ConsoleMessage> _msgHistory;
        private static int _msgHistorySize;

        public static event Action<ConsoleMessage> LogUpdated;
        public static event Action LogCleared;

        static Console()
        {
            ClearAllData();
        }

        internal static IList<ConsoleMessage> MessageHistory { get { return _msgHistory; } }

        /// <summary>
        /// The maximum number of History strings to record in memory
        /// </summary>
        public static int MaxMsgHistorySize
        {
            get
            {
                return _msgHistorySize;
            }
            set
            {
                // Negative sizes clamp to 0.
                _msgHistorySize = (value > 0 ? value : 0);
            }
        }

        /// <summary>
        /// Log a warning message to the console.
        /// </summary>
        /// <param name="message">The text to log</param>
        public static void LogWarning(string message)
        {
            Log(message, Color.yellow);
        }

        public static void LogWarning(string message, params object[] args)
        {
            Log(message, Color.yellow, args);
        }

        /// <summary>
        /// Log an Error to the console
        /// </summary>
        /// <param name="message">Text to log.</param>
        public static void LogError(string message)
        {
            Log(message, Color.red);
        }

        public static void LogError(string message, params object[] args)
        {
            Log(message, Color.red, args);
        }

        /// <summary>
        /// Log a standard message to the console
        /// </summary>
        /// <param name="message">Text to log.</param>
        public static void Log(string message)
        {
            Log(message, Color.white);
        }

        /// <summary>
        /// args only go through string.Format when at least one is given, so a message with literal
        /// braces and no args is logged unchanged.
        /// </summary>
        public static void Log(string message, Color color, params object[] args)
        {
            string msg = args.Length > 0 ? string.Format(message, args) : message;

            // Each line becomes its own ConsoleMessage, because the view gives every entry a
            // single row of _contentHeight.
            var lines = msg.Split('\n');

            for (int i = 0; i < lines.Length; i++)
            {
                // The trim happens after the add, so the list holds at most _msgHistorySize
                // entries. Only one entry goes per line, so lowering the size shrinks the list
                // gradually.
                UpdateLog(lines[i], color);

                if (_msgHistory.Count > _msgHistorySize)
                    _msgHistory.RemoveAt(0);
            }
        }

        /// <summary>
        /// Log a blank line.
        /// </summary>
        public static void NewLine()
        {
            UpdateLog(string.Empty, Color.white);
        }

        /// <summary>
        /// Adds one entry and raises LogUpdated with it. Size trimming is left to the caller, so
        /// NewLine never trims.
        /// </summary>
        private static void UpdateLog(string message, Color color)
        {
            ConsoleMessage cm = new ConsoleMessage(message, color);
            _msgHistory.Add(cm);
            if (LogUpdated != null)
                LogUpdated(cm);
        }

        /// <summary>
        /// Register a callback.
        /// The registered callback function will have its parameters filled based on input from the console.
        /// Return values from the registered function will be printed out to the console.
        /// </summary>
        /// <example>
        /// <param name="name">The case insensitive name to be used as the command.</param>
        /// <param name="callBackFunc">
        /// Supports all primitives and enums (only from the console... you will need to invoke the function directly for enums)
        /// A trailing array of any of the previous types is also supported as the final parameter.
        /// </param>
        /// <remarks>
        /// Command must not contain spaces.
        /// The return value of the passed function can be any type.
        /// </remarks>
        /// </example>
        public static void RegisterCommand(string name, Delegate callBackFunc)
        {
            // Whether the delegate is usable is decided by CallbackInfo. Invalid ones are only
            // logged, never thrown.
            var callback = new CallbackInfo(callBackFunc);

            if (callback.IsValidCommand)
            {
                // A name differing only in case replaces the existing command instead of adding a
                // second one.
                if (_commands.ContainsKey(name.ToLower()))
                {
                    Log("Registering duplicate command: " + name + ". Overwrite old value for the key.");
                    _commands[name.ToLower()] = callback;
                }
                else
                {
                    _commands.Add(name.ToLower(), callback);
                }
            }
            else
                Log("Attempt to register command named '{0}' was invalid.", Color.magenta, name);
        }

        /// <summary>
        /// UnRegisters a previously registered command
        /// </summary>
        /// <param name="name">The case insensitive name of the function to remove registration for.</param>
        /// <returns>True if the command was found and removed.  False otherwise.</returns>
        public static bool UnRegisterCommand(string name)
        {
            bool isRemoved = false;
            // A null or empty name is never looked up. It is reported as a failed unregister and
            // returns false.
            if (!string.IsNullOrEmpty(name))
                isRemoved = _commands.Remove(name.ToLower());

            if (!isRemoved)
                Log("Attempt to unregister command named '{0}' was invalid.", Color.magenta, name);

            return isRemoved;
        }

        /// <summary>
        /// Clears console history and user-defined commands.
        /// </summary>
        public static void ClearAllData()
        {
            // Fresh collections drop every user command. The four built-ins are then registered
            // again, so they survive a reset.
            _commands = new SortedDictionary<string, CallbackInfo>();
            _msgHistory = new List<ConsoleMessage>();
            _msgHistorySize = DefaultMsgHistorySize;

            // register default commands
            RegisterCommand("clear", (Action)ClearHistory);
            RegisterCommand("dump", (Action)DumpToLog);
            RegisterCommand("help", (VariableParamHandler<string>)PrintHelp);
            RegisterCommand("maxsize", (Action<int>)SetMaxHistorySize);
        }

        /// <summary>
        /// Executes a Console command.
        /// </summary>
        /// <param name="input"></param>
        public static void ExecuteCommand(string input)
        {
            CommandLineInfo cmdInfo = null;
            CallbackInfo cmd = null;

            try
            {
                cmdInfo = new CommandLineInfo(input);

                if (!cmdInfo.HasCommand)
                {
                    LogError("Bad Input: No Command Specified!");
                    return;
                }

                if (!_commands.TryGetValue(cmdInfo.Command, out cmd))
                {
                    LogError("Bad Input: Specified command was not registered!");
                    return;
                }

                var cmdParams = cmd.GetParameters();

                // handle the no-param case
                if (cmdInfo.Parameters.Length == 0 && !cmd.HasParameterArray)
                {
                    if (cmdParams.Length == 0)
                    {
                        var result = cmd.Invoke();
                        if (cmd.HasReturnValue)
                            OutputResult(result);
                    }
                    else
                    {
                        LogError("Bad Input: Command expected paramaters to be specified!");
                        LogError("Command Usage: {0} {1}", cmdInfo.Command, cmd);
                    }

                    return;
                }

                // For example, for (int a, params string[] b), cmdParams.Length is 2 and the
                // minimum is 1. That minimum only applies when HasParameterArray is true.
                // Otherwise an exact match is required.
                int minimumCmdParams = cmdParams.Length - 1; // there might be an array at the end and an empty array isn't required
                minimumCmdParams = minimumCmdParams < 0 ? 0 : minimumCmdParams; // but there can't be less than zero params

                // if the invoked method has a static array as its last parameter, the parameter count can be anywhere from
                // count of other params +0 (an empty array) up to ...+Inf.
                if ((cmd.HasParameterArray && cmdInfo.Parameters.Length < minimumCmdParams) ||
                    (!cmd.HasParameterArray && cmdInfo.Parameters.Length != cmdParams.Length))
                {
                    LogError("Bad Input: Invalid number of paramaters!");
                    LogError("Command Usage: {0} {1}", cmdInfo.Command, cmd);
                    return;
                }

                List<object> parsedParams = new List<object>();

                for (int i = 0; i < cmdParams.Length; i++)
                {
                    // Fixed parameters map to command-line tokens by the same index i.
                    if (!Attribute.IsDefined(cmdParams[i], typeof(ParamArrayAttribute))) // normal, static params
                    {
                        parsedParams.Add(ChangeType(cmdParams[i].ParameterType, cmdInfo.Parameters[i]));
                    }
                    else // build our custom param array
                    {
                        // All tokens from index i on go into the array. The inner loop advances i
                        // itself, which also ends the outer loop.
                        var count = cmdInfo.Parameters.Length - i;
                        var arrayType = cmdParams[i].ParameterType.GetElementType();
                        var customParams = Array.CreateInstance(arrayType, count);

                        for (int j = 0; i < cmdInfo.Parameters.Length; i++, j++)
                        {
                            // parse the param before we insert it into the array
                            var elem = ChangeType(arrayType, cmdInfo.Parameters[i]);
                            customParams.SetValue(elem, j);
                        }

                        parsedParams.Add(customParams);
                    }
                }

                var returnVal = cmd.Invoke(parsedParams.ToArray());
                if (cmd.HasReturnValue)
                    OutputResult(returnVal);
            }
            catch (Exception ex) when (ex is BadEnumValueException || ex is OverflowException)
            {
                LogError("Bad Input: {0}", ex.Message);

                // Usage is only printed once both the parse and the lookup have succeeded.
                if (cmdInfo != null && cmd != null)
                    LogError("Command Usage: {0} {1}", cmdInfo.Command, cmd);
            }
            catch (FormatException)
            {
                LogError("Bad Input: The specified parameters are not the correct data types.");

                if (cmdInfo != null && cmd != null)
                    LogError("Command Usage: {0} {1}", cmdInfo.Command, cmd);
            }
        }

        /// <summary>
        /// Enums are matched case-insensitively by name. A failed match becomes
        /// BadEnumValueException so the caller can report it. All other types go through
        /// Convert.ChangeType with its default culture.
        /// </summary>
        private static object ChangeType(Type targetType, string value)
        {
            if (targetType.IsEnum)
            {
                try
                {
                    return Enum.Parse(targetType, value, true);
                }
                catch (ArgumentException)
                {
                    throw new BadEnumValueException(targetType, value);
                }
            }
            else
                return Convert.ChangeType(value, targetType);
        }

        private static void OutputResult(object result)
        {
            if (result != null)
                Log(result.ToString(), Color.green);
            else
                Log("null", Color.green);
        }

        [CommandDescription("Provides information about available console commands.")]
        public static void PrintHelp(params string[] commands)
        {
            string header = "------------------------------------------------------------------------------------------------------------";

            if (commands.Length <= 0)
            {
                int pad = 0;

                //figure out how many padding spaces we need for a nice column
                foreach (KeyValuePair<string, CallbackInfo> item in _commands)
                {
                    pad = item.Key.Length > pad ? item.Key.Length : pad;
                }

                //format for a leftalign command column and a description column
                string fmt = "{0," + (-pad) + "} - {1}";

                Log(header);
                Log("Available Commands");
                Log(header);

                // write out each command and its associated description
                foreach (KeyValuePair<string, CallbackInfo> item in _commands)
                {
                    Log(fmt, Color.white, item.Key, item.Value.GetDescription());
                }

                Log(header);
            }
            else // get help for a specific command
            {
                Log(header);

                for (int i = 0; i < commands.Length; i++)
                {
                    CallbackInfo callback;
                    // Keys are stored lower-cased, so the name is lower-cased for the lookup.
                    if (_commands.TryGetValue(commands[i].ToLower(), out callback))
                    {
                        var description = callback.GetDescription();

                        if (string.IsNullOrEmpty(description))
                            description = NoDocMsg;

                        Log("Command: {0}", Color.white, commands[i]);
                        NewLine();
                        Log(description);
                        NewLine();
                        Log("usage: {0} {1}", Color.yellow, commands[i], callback);
                    }
                    else
                    {
                        Log("The command named '{0}' does not exist!", Color.red, commands[i]);
                    }

                    Log(header);
                }
            }
        }

        [CommandDescription("Clears the console history.")]
        public static void ClearHistory()
        {
            _msgHistory.Clear();
            if (LogCleared != null)
                LogCleared();
        }

        [CommandDescription("Sets the maximum number of entries the console may display.")]
        private static void SetMaxHistorySize(int size)
        {
            Console.MaxMsgHistorySize = size;
        }

        [CommandDescription("dumps content of the current console to the unity log.")]
        public static void DumpToLog()
        {
            // Everything is joined into one string so the whole dump appears as a single Unity log
            // entry.
            string cText = "";
            foreach (ConsoleMessage msg in _msgHistory)
            {
                cText += msg.Text + "\n";
            }
            try
            {
                UnityEngine.Debug.Log(cText);
                Log("dumped");
            }
            catch (Exception e)
            {
                LogError("Error dumping console to log: {0}", e.Message);
            }
        }

    }
}
