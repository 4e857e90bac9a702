namespace LanleVan.Framework.GameDebug
{
    /// <summary>
    /// Compiled unhandled exception log.
    /// </summary>
	public class CrashLog
	{
        #region Public Properties

        /// <summary>
        /// Log header containing meta information about the game.
        /// </summary>
	    public CrashLogHeader Header { get; private set; }

        /// <summary>
        /// The logged runtime messages.
        /// </summary>
	    public LogEventArgs[] RuntimeTrace { get; private set; }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Creates a new instance of the CrashLog.
        /// </summary>
        /// <param name="logTrace">The logs.</param>
	    public CrashLog(LogEventArgs[] logTrace)
	    {
	        // A fresh header is created for each log, and ToJson always writes this same header.
	        Header = new CrashLogHeader();
	        // The array is kept by reference, not copied. Changes made to its elements before
	        // ToJson are therefore included in the JSON.
	        RuntimeTrace = logTrace;
	    }

        #endregion

        #region Public Methods

        /// <summary>
        /// Serializes this instance as a JSON string.
        /// </summary>
        /// <returns>The JSON string.</returns>
	    public string ToJson()
	    {
	        // Writes Header and RuntimeTrace through their public getters.
	        return JsonFx.Json.JsonWriter.Serialize(this);
	    }

        #endregion
	}
}
