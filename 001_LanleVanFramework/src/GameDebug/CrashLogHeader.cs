namespace LanleVan.Framework.GameDebug
{
    /// <summary>
    /// A crash log header, containing game-specific meta data, system-level meta data, and error information.
    /// </summary>
	public class CrashLogHeader
	{
        #region Public Properties
        /// <summary>
        /// Game-specific meta data.
        /// </summary>
        public CrashLogGameInfo GameInfo { get; private set; }

        /// <summary>
        /// System-level meta data.
        /// </summary>
        public CrashLogSysInfo SystemInfo { get; private set; }

        /// <summary>
        /// The actual error encountered.
        /// </summary>
        public CrashLogErrorInfo ErrorInfo { get; private set; }
        #endregion

        #region Public Constructors
        /// <summary>
        /// A crash log header, containing game-specific meta data, system-level meta data, and error information.
        /// </summary>
        public CrashLogHeader()
        {
            // All three parts are created here and their setters are private. None of them is ever
            // null when the header is serialized, and none can be replaced afterwards.
            GameInfo = new CrashLogGameInfo();
            SystemInfo = new CrashLogSysInfo();
            ErrorInfo = new CrashLogErrorInfo();
        }
        #endregion
	}
}
