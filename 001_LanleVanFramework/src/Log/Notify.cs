/*
 * Gives each class a logger and routes its messages through processes that are configured at run
 * time, with all state held in static fields shared by every instance. Handlers, formatters and
 * filters are first registered under names. AddLogProcess then resolves those names into a
 * NotifyProcess and files it under one or more severity levels. Each logging call passes a
 * severity gate, is formatted with its arguments, and is then run, for each process filed under
 * its level, through that process's filters, formatter and handlers in turn. ClearLogProcesses
 * wipes the named parts and the processes, so setup must be repeated after it.
 */
using System;
using System.Collections.Generic;

namespace LanleVan.Framework.Log
{
	public class Notify
	{
		/// <summary>
		/// Threshold used for any class that has no entry in _severityOverrides.
		/// </summary>
		private static MessageTypes _globalSeverity = MessageTypes.Debug;
		/// <summary>
		/// Keyed by Type.Name, the same key GetInstance uses. An entry replaces the global
		/// threshold for that class, whether it is stricter or looser.
		/// </summary>
		private static Dictionary<string, MessageTypes> _severityOverrides = new Dictionary<string, MessageTypes>();
		/// <summary>
		/// One cached logger per Type.Name, so two types with the same short name in different
		/// namespaces share a logger and an override key.
		/// </summary>
		private static Dictionary<string, Notify> _notifyInstances = new Dictionary<string, Notify>();

		public static MessageTypes GlobalSeverity {
			get { return _globalSeverity; }
			set { _globalSeverity = value; }
		}
		
		public static Dictionary<string, MessageTypes> SeverityOverrides {
			get { return _severityOverrides; }
			set { _severityOverrides = value; }
		}
		
		private string _className;
		
		private Notify(string className)
		{
			_className = className;
		}

		public static Notify GetInstance(Type classType)
		{
			if (!_notifyInstances.ContainsKey(classType.Name))
			{
				_notifyInstances[classType.Name] = new Notify(classType.Name);
			}

			return _notifyInstances[classType.Name];
		}

		public static Dictionary<string, Notify> NotifyInstances {
			get { return _notifyInstances; }
			set { _notifyInstances = value; }
		}
		
		public void Debug(string msg, params object[] args)
		{
			Log (_className, msg, MessageTypes.Debug, false, args);
		}

		public void DebugTrace(string msg, params object[] args)
		{
			Log (_className, msg, MessageTypes.Debug, true, args);
		}

		public void Info(string msg, params object[] args)
		{
			Log (_className, msg, MessageTypes.Info, false, args);
		}

		public void InfoTrace(string msg, params object[] args)
		{
			Log (_className, msg, MessageTypes.Info, true, args);
		}

		public void Warning(string msg, params object[] args)
		{
			Log (_className, msg, MessageTypes.Warning, false, args);
		}

		public void WarningTrace(string msg, params object[] args)
		{
			Log (_className, msg, MessageTypes.Warning, true, args);
		}

		/// <summary>
		/// Unlike the other levels, Error includes the stack trace by default, and ErrorNoTrace
		/// opts out of it.
		/// </summary>
		public void Error(string msg, params object[] args)
		{
			Log (_className, msg, MessageTypes.Error, true, args);
		}

		public void ErrorNoTrace(string msg, params object[] args)
		{
			Log (_className, msg, MessageTypes.Error, false, args);
		}

		/// <summary>
		/// An override wins even when it is looser than the global level. For example, with global
		/// Info and an override of Debug for "Foo", Foo's Debug messages pass while every other
		/// class's Debug messages are dropped.
		/// </summary>
		private static bool IsLogAllowed(MessageTypes severity, string classStr)
		{
			if (_severityOverrides.ContainsKey(classStr))
			{
				MessageTypes classSeverity = _severityOverrides[classStr];
				// Message types are ordered from least to most severe.
				if (severity >= classSeverity)
				{
					// Okay to log then
					return true;
				}
			}
			else
			{
				// Global Severity
				if (severity >= _globalSeverity)
				{
					// Okay to log then
					return true;
				}
			}

			// Not okay to log
			return false;
		}
		
		private static void Log(string className, string unformatedMsg, MessageTypes severity, bool generateTrace, params object[] args)
		{
			if (IsLogAllowed(severity, className))
			{
				string msg = (args.Length > 0)?string.Format(unformatedMsg, args):unformatedMsg;
				msg = string.Format("{0}:{1}", className, msg);
				
				// If no process is filed under this level, an allowed message is dropped silently.
				if (messageTypeToNotifyProcesses.ContainsKey(severity))
				{
					List<NotifyProcess> notifyProcesses = messageTypeToNotifyProcesses[severity];
					
					// The trace is captured lazily, at most once per call, and shared by every
					// process that wants it.
					string stackTraceString = null;
					foreach(NotifyProcess process in notifyProcesses)
					{
						// Filtering
						string modMsg = msg;
						// Fresh copies for each process, so a filter's ref edits in one process do
						// not leak into the next.
						string modClassName = className;
						MessageTypes modSeverity = severity;
						bool modGenerateTrace = generateTrace;
						
						bool filteredMessage = false;
						foreach(ILogFilter logFilter in process._logFilters)
						{
							// A filter returns true to drop the message for this process. It may
							// also rewrite any of the four values, and later filters see those
							// edits.
							if (logFilter.FilterMessage(ref modMsg, ref modClassName, ref modSeverity, ref modGenerateTrace))
							{
								// Stop processing. And skip next loop
								filteredMessage = true;
								break;
							}
						}
						
						// Skip, a filter skipped us
						if (filteredMessage)
							continue;
						
						string formatedMsg = null;
						// The filters' trace flag decides, so a filter can add or drop the trace.
						if (modGenerateTrace)
						{
							if (stackTraceString == null)
							{
								// Environment.StackTrace also includes the frames of this method
								// and the level wrapper that called it.
								stackTraceString = Environment.StackTrace;
							}
							formatedMsg = process._logFormatter.Parse(modMsg, modClassName, modSeverity, stackTraceString);
						}
						else
						{
							formatedMsg = process._logFormatter.Parse(modMsg, modClassName, modSeverity, null);
						}
						
						// Send results to handlers
						foreach(ILogHandler handler in process._logHandlers)
						{
							handler.Log (formatedMsg);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Normalises case before Enum.Parse, so " WARNING " becomes "Warning". An empty or blank
		/// string throws at Substring, an unknown name throws from Enum.Parse, and a numeric string
		/// parses as the underlying value.
		/// </summary>
		public static MessageTypes String2Severity(string severityStr)
		{
			string formatedSeverityStr = severityStr.Trim();
			
			// Lowercase everything
			formatedSeverityStr = formatedSeverityStr.ToLower();
			// First letter Capital
			string firstLetter = formatedSeverityStr.Substring(0,1);
			firstLetter = firstLetter.ToUpper();
			// Rest of the string
			string restOfLetters = formatedSeverityStr.Substring(1);
			// Final value
			formatedSeverityStr = firstLetter + restOfLetters;
			
			return (MessageTypes)Enum.Parse(typeof(MessageTypes), formatedSeverityStr);
		}
		
		/// <summary>
		/// The catch takes any exception, so null, blank and unknown strings all return false.
		/// </summary>
		public static bool IsStringTypeSeverity(string severityStr)
		{
			try
			{
				String2Severity(severityStr);
				return true;
			}
			catch
			{
				return false;
			}
		}
		
		/// <summary>
		/// Replaces any earlier override. classStr must match the class's Type.Name for the
		/// override to apply.
		/// </summary>
		public static void SetSeverityOverride(string classStr, MessageTypes severity)
		{
			_severityOverrides[classStr] = severity;
		}
		
		// LOG MAPPING
		private static Dictionary<string, ILogHandler> _nameToLogHandler = new Dictionary<string, ILogHandler>();
		private static Dictionary<string, ILogFormatter> _nameToLogFormatter = new Dictionary<string, ILogFormatter>();
		private static Dictionary<string, ILogFilter> _nameToLogFilter = new Dictionary<string, ILogFilter>();
		/// <summary>
		/// Maps each level to its processes in registration order, which is also the order of
		/// delivery.
		/// </summary>
		private static Dictionary<MessageTypes, List<NotifyProcess>> messageTypeToNotifyProcesses = new Dictionary<MessageTypes, List<NotifyProcess>>();
		
		/// <summary>
		/// A later registration under the same name replaces the earlier one. Processes that were
		/// already built keep the object they resolved.
		/// </summary>
		public static void AddLogHandler(string logHandlerName, ILogHandler logHandler)
		{
			_nameToLogHandler[logHandlerName] = logHandler;
		}
		
		public static void AddLogFormatter(string logFormatterName, ILogFormatter logFormatter)
		{
			_nameToLogFormatter[logFormatterName] = logFormatter;
		}

		public static void AddLogFilter(string logFilterName, ILogFilter logFilter)
		{
			_nameToLogFilter[logFilterName] = logFilter;
		}
		
		/// <summary>
		/// Defaults to propagating, so the process also receives every more severe level.
		/// </summary>
		public static void AddLogProcess(string[] logHandlerNames, string logFormatterName, string[] logFilterNames, MessageTypes reportLevel)
		{
			AddLogProcess(logHandlerNames, logFormatterName, logFilterNames, reportLevel, true);
		}

		/// <summary>
		/// Names are resolved now through dictionary indexers, so an unregistered name throws
		/// KeyNotFoundException before anything is filed. Filters keep the order of logFilterNames.
		/// </summary>
		public static void AddLogProcess(string[] logHandlerNames, string logFormatterName, string[] logFilterNames, MessageTypes reportLevel, bool propagate)
		{
			// Find  log handler
			ILogHandler[] logHandlers = new ILogHandler[logHandlerNames.Length];
			for (int i=0; i<logHandlerNames.Length; i++)
			{
				logHandlers[i] = _nameToLogHandler[logHandlerNames[i]];
			}

			// Find log formatter
			ILogFormatter logFormatter = _nameToLogFormatter[logFormatterName];

			// Find log filters
			ILogFilter[] logFilters = new ILogFilter[logFilterNames.Length];
			for (int i=0; i<logFilterNames.Length; i++)
			{
				logFilters[i] = _nameToLogFilter[logFilterNames[i]];
			}

			// New Instance
			NotifyProcess newNotifyProcess = new NotifyProcess(logHandlers, logFormatter, logFilters);
			AddLogProcess(newNotifyProcess, reportLevel, propagate);
		}

		public static void AddLogProcess(NotifyProcess newProcess, MessageTypes reportLevel, bool propagate)
		{
			// With propagate, this walks from reportLevel up through Error; for example, Warning
			// files the process under Warning and Error. Without propagate, the increment ends the
			// loop after reportLevel alone. Filing the same process twice delivers each message
			// twice.
			for (MessageTypes currentLevel = reportLevel; (propagate && currentLevel <= MessageTypes.Error) || (!propagate && (currentLevel == reportLevel)); currentLevel++)
			{
				List<NotifyProcess> notifyProcessList;
				if (messageTypeToNotifyProcesses.ContainsKey(currentLevel))
				{
					notifyProcessList = messageTypeToNotifyProcesses[currentLevel];
				}
				else
				{
					notifyProcessList = new List<NotifyProcess>();
					messageTypeToNotifyProcesses[currentLevel] = notifyProcessList;
				}
				
				notifyProcessList.Add (newProcess);
			}
		}
		
		/// <summary>
		/// Severity overrides, GlobalSeverity and cached instances are left untouched. Names must
		/// be registered again before new processes can be added.
		/// </summary>
		public static void ClearLogProcesses()
		{
			messageTypeToNotifyProcesses.Clear();
			_nameToLogHandler.Clear();
			_nameToLogFormatter.Clear();
			_nameToLogFilter.Clear();
		}
	}
}
