namespace LanleVan.Framework.Log
{
	/// <summary>
	/// A simple serverity:classname|text message log. This should be used with most
	/// of the other log type so a complete log statement is created.
	/// 
	/// Formatted Results: 
	///   "Debug:ClassName|Hello world!"
	/// </summary>
	public class DefaultFormat : ILogFormatter
	{
		public DefaultFormat()
		{
		}
		
		#region ILogFormatter implementation
		/// <summary>
		/// The trace, when present, is appended on a new line after the message.
		/// </summary>
		public string Parse (string msg, string className, MessageTypes severity, string trace)
		{
			if (trace != null)
			{
				return severity + ":" + className + "|" + msg + "\n" + trace;
			}
			else
			{
				return severity + ":" + className + "|" + msg;
			}
		}
		#endregion
	}
}
