using System;
using System.Collections.Generic;
using UnityPlatform = UnityEngine.RuntimePlatform;
using UnityApp = UnityEngine.Application;
using UnitySystemInfo = UnityEngine.SystemInfo;


namespace LanleVan.Framework.GameDebug
{

    /// <summary>
    /// Encapsulates collected crash log system information.
    /// </summary>
    public class CrashLogSysInfo
    {
        /// <summary>
        /// The runtime platform system where unity was built and being run from.
        /// </summary>
        private UnityPlatform _unityPlatform;
        /// <summary>
        /// Filled only by CrashLogRecorder.GetCrashLog from Application.platform; the internal
        /// setters keep these values read-only outside this assembly.
        /// </summary>
        public UnityPlatform UnityPlatform
        {
            get
            {
                return _unityPlatform;
            }
            internal set
            {
                _unityPlatform = value;
            }
        }

        /// <summary>
        /// The version of Unity used to build the game.
        /// </summary>
        private string _unityVersion;
        public string UnityVersion
        {
            get
            {
                return _unityVersion;
            }
            internal set
            {
                _unityVersion = value;
            }
        }

        /// <summary>
        /// Gets the name and version number of the user's Operating System.
        /// </summary>
        private string _operatingSystem;
        public string OperatingSystem
        {
            get
            {
                return _operatingSystem;
            }
            internal set
            {
                _operatingSystem = value;
            }
        }

        /// <summary>
        /// Gets amount of system memory present on the user's device.
        /// </summary>
        private int _systemMemorySize;
        public int SystemMemorySize
        {
            get
            {
                return _systemMemorySize;
            }
            internal set
            {
                _systemMemorySize = value;
            }
        }

        /// <summary>
        /// Gets user's processor type.
        /// </summary>
        private string _processorType;
        public string ProcessorType
        {
            get
            {
                return _processorType;
            }
            internal set
            {
                _processorType = value;
            }
        }

        /// <summary>
        /// Gets the number of processors present on the user's device.
        /// </summary>
        private int _processorCount;
        public int ProcessorCount
        {
            get
            {
                return _processorCount;
            }
            internal set
            {
                _processorCount = value;
            }
        }

        /// <summary>
        /// Returns an identifier for the graphics device vendor.
        /// </summary>
        private int _graphicsDeviceVendorID;
        public int GraphicsDeviceVendorID
        {
            get
            {
                return _graphicsDeviceVendorID;
            }
            internal set
            {
                _graphicsDeviceVendorID = value;
            }
        }

        /// <summary>
        /// Returns an identifier for the graphics device.
        /// </summary>
        private int _graphicsDeviceID;
        public int GraphicsDeviceID
        {
            get
            {
                return _graphicsDeviceID;
            }
            internal set
            {
                _graphicsDeviceID = value;
            }
        }

        /// <summary>
        /// Gets the device's graphics card API type and version.  Only available after full screen is entered at least once.
        /// </summary>
        private string _graphicsDeviceVersion;
        /// <summary>
        /// Copied from SystemInfo when the crash log is built, so its value depends on the graphics
        /// device's state at that moment.
        /// </summary>
        public string GraphicsDeviceVersion
        {
            get
            {
                return _graphicsDeviceVersion;
            }
            internal set
            {
                _graphicsDeviceVersion = value;
            }
        }

        /// <summary>
        /// Gets a value indicating the shader support level supported by the graphics device. Returns a value in the integer format Mmr, where M is the major version, m is the minor version, and r is the revision.
        /// </summary>
        private int _graphicsShaderLevel;
        /// <summary>
        /// Stored exactly as SystemInfo reports it, in the Mmr integer format described above.
        /// </summary>
        public int GraphicsShaderLevel
        {
            get
            {
                return _graphicsShaderLevel;
            }
            internal set
            {
                _graphicsShaderLevel = value;
            }
        }

        /// <summary>
        /// Returns amount of video memory present on the user's graphics card.
        /// </summary>
        private int _graphicsMemorySize;
        public int GraphicsMemorySize
        {
            get
            {
                return _graphicsMemorySize;
            }
            internal set
            {
                _graphicsMemorySize = value;
            }
        }
    }

    /// <summary>
    /// Encapsulates collected crash log game information.
    /// </summary>
    public class CrashLogGameInfo
    {
        /// <summary>
        /// Gets the client's version.
        /// </summary>
        private string _version;
        public string Version
        {
            get
            {
                return _version;
            }
            internal set
            {
                _version = value;
            }
        }

        /// <summary>
        /// Gets the asset host url.
        /// </summary>
        private string _hostUrl;
        /// <summary>
        /// GetCrashLog fills this with Application.dataPath rather than a value passed in by the
        /// caller.
        /// </summary>
        public string HostURL
        {
            get
            {
                return _hostUrl;
            }
            internal set
            {
                _hostUrl = value;
            }
        }

        /// <summary>
        /// Gets the server url.
        /// </summary>
        private string _serverUrl;
        public string ServerURL
        {
            get
            {
                return _serverUrl;
            }
            internal set
            {
                _serverUrl = value;
            }
        }

        /// <summary>
        /// Gets the analytics url.
        /// </summary>
        private string _analyticsUrl;
        public string AnalyticsURL
        {
            get
            {
                return _analyticsUrl;
            }
            internal set
            {
                _analyticsUrl = value;
            }
        }
    }

    /// <summary>
    /// Encapsulates collected crash log error information.
    /// </summary>
    public class CrashLogErrorInfo
    {
        /// <summary>
        /// The error code.
        /// </summary>
        private int _id;
        public int ID
        {
            get
            {
                return _id;
            }
            internal set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Gets a debug message.  This is passed directly by the caller.
        /// </summary>
        private string _message;
        /// <summary>
        /// Stored unchanged, so it may be null or empty if the caller passes that.
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }
            internal set
            {
                _message = value;
            }
        }
    }

    /// <summary>
    /// Coordinates the gathering of system log information.
    /// </summary>
    public class CrashLogRecorder
    {
        /// <summary>
        /// Represents the default maximum number of entries to record.
        /// </summary>
        public const int DefaultMaxEntries = 200;



        /// <summary>
        /// The log entries. 
        /// </summary>
        private List<LogEventArgs> _log;

        /// <summary>
        /// The maximum entries to log.
        /// </summary>
        private int _maxEntries;

        /// <summary>
        /// Instantiate a new crash log recorder.
        /// </summary>
        public CrashLogRecorder()
        {
            // Set before subscribing, so the first log callback already sees a limit.
            MaximumEntries = DefaultMaxEntries;
            _log = new List<LogEventArgs>();
            // Subscribes for the recorder's lifetime. Nothing here removes the handler, so each
            // instance keeps receiving messages and stays referenced by the static event.
            LogCallbackManager.AddMessageLoggedHandler(OnApplicationLog);
        }

        /// <summary>
        /// Called when the Application receives a debug log.
        /// </summary>
        private void OnApplicationLog(LogEventArgs args)
        {
            // Drops the oldest entry after appending, so the list stays a sliding window of the
            // newest MaximumEntries messages in arrival order.
            _log.Add(args);

            if(_log.Count > MaximumEntries)
                _log.RemoveAt(0);
        }

        /// <summary>
        /// Gets or sets the maximum entries to log.
        /// </summary>
        public int MaximumEntries
        {
            get
            {
                return _maxEntries;
            }
            // Lowering the limit does not trim the list at once; each new message removes only one
            // old entry.
            set
            {
                _maxEntries = value;
            }
        }

        /// <summary>
        /// Builds a new crash log object from the currently collected system information.
        /// </summary>
        public CrashLog GetCrashLog(int errorID, string errorMsg, string clientVersion, string serverUrl, string analyticsUrl)
        {
            // ToArray snapshots the list, so messages logged later do not change a crash log that
            // has already been built.
            return new CrashLog(_log.ToArray())
            {
                Header =
                {
                    ErrorInfo =
                    {
                        ID = errorID,
                        Message = errorMsg
                    },
                    GameInfo =
                    {
                        Version = clientVersion,
                        HostURL = UnityApp.dataPath,
                        ServerURL = serverUrl,
                        AnalyticsURL = analyticsUrl
                    },
                    SystemInfo =
                    {
                        UnityPlatform = UnityApp.platform,
                        UnityVersion = UnityApp.unityVersion,
                        OperatingSystem = UnitySystemInfo.operatingSystem,
                        SystemMemorySize = UnitySystemInfo.systemMemorySize,
                        ProcessorCount = UnitySystemInfo.processorCount,
                        ProcessorType = UnitySystemInfo.processorType,
                        GraphicsDeviceVendorID = UnitySystemInfo.graphicsDeviceVendorID,
                        GraphicsDeviceID = UnitySystemInfo.graphicsDeviceID,
                        GraphicsDeviceVersion = UnitySystemInfo.graphicsDeviceVersion,
                        GraphicsShaderLevel = UnitySystemInfo.graphicsShaderLevel,
                        GraphicsMemorySize = UnitySystemInfo.graphicsMemorySize
                    }
                }
            };
        } 
    }

    /// <summary>
    /// The specific event information for a log event.
    /// </summary>
    public class LogEventArgs
    {
        /// <summary>
        /// The message of the log event.
        /// </summary>
        private string _condition;
        /// <summary>
        /// Holds the text Unity passed as the log condition, which is the logged message itself.
        /// </summary>
        public string Condition
        {
            get
            {
                return _condition;
            }
            // Protected internal so only this assembly and subclasses can build log events.
            protected internal set
            {
                _condition = value;
            }
        }

        /// <summary>
        /// The formatted stack trace of the log event.
        /// </summary>
        private string _stackTrace;
        public string StackTrace
        {
            get
            {
                return _stackTrace;
            }
            protected internal set
            {
                _stackTrace = value;
            }
        }

        /// <summary>
        /// The log type of the log event.
        /// </summary>
        private UnityEngine.LogType _type;
        public UnityEngine.LogType Type
        {
            get
            {
                return _type;
            }
            protected internal set
            {
                _type = value;
            }
        }
    }

    /// <summary>
    /// Provides delegate functionality for application-wide callbacks.
    /// </summary>
    public static class LogCallbackManager
    {
        private static ApplicationLogEventHandler MessageLogged;

        private static ApplicationLogEventHandler UnhandledException;

        /// <summary>
        /// Runs once, on first use of the class, so the engine callback is registered a single time
        /// however many listeners subscribe.
        /// </summary>
        static LogCallbackManager()
        {
            UnityApp.RegisterLogCallback(OnApplicationLog);
        }

        /// <summary>
        /// Single engine-facing callback that fans each log message out to the two subscriber
        /// lists.
        /// </summary>
        private static void OnApplicationLog(string condition, string stackTrace, UnityEngine.LogType type)
        {
            // Returns before allocating event args when nobody is listening.
            if(MessageLogged == null && UnhandledException == null)
                return;

            var args = new LogEventArgs
            {
                Condition = condition,
                StackTrace = stackTrace,
                Type = type
            };

            // MessageLogged receives every log type, exceptions included, so an exception reaches
            // both events.
            if (MessageLogged != null)
                MessageLogged(args);

            if(UnhandledException != null)
            {
                // UnhandledException receives only entries of LogType.Exception. Errors and
                // asserts do not reach it.
                if(args.Type == UnityEngine.LogType.Exception)
                    UnhandledException(args);
            }
        }

        /// <summary>
        /// Subscribes a specified method to Application log entries.
        /// </summary>
        public static void AddMessageLoggedHandler(ApplicationLogEventHandler handler)
        {
            MessageLogged += handler;
        }

        /// <summary>
        /// Unsubscribes a specified method from Application log entries.
        /// </summary>
        public static void RemoveMessageLoggedHandler(ApplicationLogEventHandler handler)
        {
            MessageLogged -= handler;
        }

        /// <summary>
        /// Subscribes a specified method to Application log exceptions.
        /// </summary>
        public static void AddUnhandledExceptionHandler(ApplicationLogEventHandler handler)
        {
            UnhandledException += handler;
        }

        /// <summary>
        /// Unsubscribes a specified method from Application log exceptions.
        /// </summary>
        public static void RemoveUnhandledExceptionHandler(ApplicationLogEventHandler handler)
        {
            UnhandledException -= handler;
        }
    }

    /// <summary>
    /// Mirrors engine log output into the in-game debug console, colour-coded by severity.
    /// </summary>
    public class LogRedirector
    {
        private Log.MessageTypes _verbosity;

        public LogRedirector()
        {
            // Subscribes before Verbosity is set; a message logged in between would be compared
            // against the default enum value.
            LogCallbackManager.AddMessageLoggedHandler(OnApplicationLog);
            Verbosity = Log.MessageTypes.Error;
        }

        public Log.MessageTypes Verbosity
        {
            get
            {
                return _verbosity;
            }
            set
            {
                _verbosity = value;
            }
        }

        protected virtual void OnApplicationLog(LogEventArgs args)
        {
            UnityEngine.Color color;
            Log.MessageTypes messageType;
            // Assert, Exception and any unlisted log type are treated as errors. Only their
            // colours differ: unknown types are shown in magenta.
            switch(args.Type)
            {
                case UnityEngine.LogType.Error:
                case UnityEngine.LogType.Assert:
                case UnityEngine.LogType.Exception:
                {
                    color = UnityEngine.Color.red;
                    messageType = Log.MessageTypes.Error;
                } break;

                case UnityEngine.LogType.Warning:
                {
                    color = UnityEngine.Color.yellow;
                    messageType = Log.MessageTypes.Warning;
                } break;

                case UnityEngine.LogType.Log:
                {
                    color = UnityEngine.Color.green;
                    messageType = Log.MessageTypes.Debug;
                } break;

                default:
                {
                    color = UnityEngine.Color.magenta;
                    messageType = Log.MessageTypes.Error;
                } break;
            }

            // Message types ranked below Verbosity print only the message. Types at or above it
            // also print a header and the stack trace. With the default of Error, only error-level
            // entries get traces.
            if (messageType < Verbosity)
            {
                DebugConsole.Console.Log(args.Condition, color);
                return;
            }

            // Five console writes per verbose entry, in a fixed order: header, message, blank
            // line, trace header, trace.
            DebugConsole.Console.Log("Logged Message:", color);
            DebugConsole.Console.Log(args.Condition, color);
            DebugConsole.Console.NewLine();
            DebugConsole.Console.Log("Stack Trace:", color);
            DebugConsole.Console.Log(args.StackTrace, color);
        }

    }

    /// <summary>
    /// Provides basic stop-watch functionality.
    /// </summary>
    public class StopWatch
    {
        /// <summary>
        /// Both timestamps default to DateTime.MinValue, so Elapsed is zero before the first Start.
        /// </summary>
        private DateTime _start;
        private DateTime _stop;
        private bool _running;

        /// <summary>
        /// Creates a new stop watch instance.
        /// </summary>
        public StopWatch()
        {
            _running = false;
        }

        /// <summary>
        /// Creates a new stop watch instance.
        /// </summary>
        /// <param name="autoStart">Set to true to start the stop watch automatically.</param>
        public StopWatch(bool autoStart)
            : this()
        {
            if (autoStart)
                Start();
        }

        /// <summary>
        /// Starts the stop watch.
        /// </summary>
        public void Start()
        {
            // Calling Start again restarts timing from now; time from earlier runs is not added
            // up.
            _running = true;
            _start = DateTime.Now;
        }

        /// <summary>
        /// Stops the stop watch.
        /// </summary>
        public void Stop()
        {
            _running = false;
            // Stop freezes Elapsed at stop minus start until the next Start.
            _stop = DateTime.Now;
        }

        /// <summary>
        /// Gets a TimeSpan object representing the amount of time that has elapsed since the stop watch was last started.
        /// </summary>
        public TimeSpan Elapsed
        {
            get
            {
                // While running, Elapsed is measured against the current time, so it grows on
                // every read.
                if (_running)
                    return DateTime.Now - _start;

                return _stop - _start;
            }
        }

        /// <summary>
        /// Provides a formatted string value of the elapsed time for debugging purposes.
        /// </summary>
        /// <returns>string containing elapsed time</returns>
        public override string ToString()
        {
            return this.Elapsed.ToString();
        }
    }
}
