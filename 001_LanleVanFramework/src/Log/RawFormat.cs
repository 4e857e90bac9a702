namespace LanleVan.Framework.Log
{
	/// <summary>
	/// Passes the message through unchanged, followed by the trace when one is given.
	/// 
	/// Formatted Results: 
	///   "Hello world!"
	/// </summary>
	public class RawFormat : ILogFormatter
	{
		public RawFormat()
		{
		}
		
		#region ILogFormatter implementation
		/// <summary>
		/// The class name and severity are ignored; only the message and optional trace are output.
		/// </summary>
		public string Parse (string msg, string className, MessageTypes severity, string trace)
		{
			if (trace != null)
			{
				return msg + "\n" + trace;
			}
			else
			{
				return msg;
			}
		}
		#endregion
	}
}
