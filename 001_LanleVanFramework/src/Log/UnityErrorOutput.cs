using UnityEngine;

namespace LanleVan.Framework.Log
{
	/// <summary>
	/// Sends a text message to the Unity console as an error.
	/// </summary>
	public class UnityErrorOutput : ILogHandler
	{
		/// <summary>
		/// Forwards to Unity's error console call.
		/// </summary>
		public void Log(string msg)
		{
			Debug.LogError(msg);
		}
	}
}
