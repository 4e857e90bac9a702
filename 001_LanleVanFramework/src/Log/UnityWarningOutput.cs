using UnityEngine;

namespace LanleVan.Framework.Log
{
	/// <summary>
	/// Sends a text message to the Unity console as a warning.
	/// </summary>
	public class UnityWarningOutput : ILogHandler
	{
		/// <summary>
		/// Forwards to Unity's warning console call.
		/// </summary>
		public void Log(string msg)
		{
			Debug.LogWarning(msg);
		}
	}
}
