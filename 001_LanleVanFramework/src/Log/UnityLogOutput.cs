using UnityEngine;

namespace LanleVan.Framework.Log
{
	/// <summary>
	/// Sends a text message to the Unity console as a normal log entry.
	/// </summary>
	public class UnityLogOutput : ILogHandler
	{
		/// <summary>
		/// Forwards to Unity's normal console log call.
		/// </summary>
		public void Log(string msg)
		{
			Debug.Log(msg);
		}
	}
}
