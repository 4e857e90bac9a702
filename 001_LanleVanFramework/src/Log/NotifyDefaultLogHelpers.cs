namespace LanleVan.Framework.Log
{
	public class NotifyDefaultLogHelpers
	{
		/// <summary>
		/// Replaces any existing setup, so calling it after custom configuration discards that
		/// configuration.
		/// </summary>
		public static void DefaultUnitySetup()
		{
			Notify.ClearLogProcesses();
			
			// Setup default log Formatter
			Notify.AddLogFormatter("Standard", new RawFormat());
			
			// Setup default log handlers
			Notify.AddLogHandler("Debug", new UnityLogOutput());
			Notify.AddLogHandler("Info", new UnityLogOutput());
			Notify.AddLogHandler("Warning", new UnityWarningOutput());
			Notify.AddLogHandler("Error", new UnityErrorOutput());
			
			// Setup unity normal debug process
			Notify.AddLogProcess(new string[] { "Debug" }, "Standard", new string[] { }, MessageTypes.Debug, false);
			
			// Setup unity info debug process
			Notify.AddLogProcess(new string[] { "Info" }, "Standard", new string[] { }, MessageTypes.Info, false);
			
			// Setup unity warning debug process
			Notify.AddLogProcess(new string[] { "Warning" }, "Standard", new string[] { }, MessageTypes.Warning, false);
			
			// Setup unity error debug process
			Notify.AddLogProcess(new string[] { "Error" }, "Standard", new string[] { }, MessageTypes.Error, false);

			// Defaults to info
			Notify.GlobalSeverity = MessageTypes.Info;
		}
	}
}
