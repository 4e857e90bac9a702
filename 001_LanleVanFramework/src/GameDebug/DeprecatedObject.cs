using UnityEngine;
using LanleVan.Framework.Extensions;

namespace LanleVan.Framework.GameDebug
{
	/// <summary>
	/// Flag an object to be removed later before final version
	/// </summary>
	public class DeprecatedObject : MonoBehaviour
	{
		public string Message = "";

		public static bool DrawWarnings = true;

		private const float  SPACING = 60;
		private const float Y_START = 160;

		private const string ICON_PATH = "Deprecated";

		/// <summary>
		/// Shared across instances so each warning gets its own row; reset when a level loads.
		/// </summary>
		private static int count = 0;
		private int index;

		private string warningText = "";

		void OnLevelWasLoaded(int level){
			count = 0;
			index = 0;
		}

		void Start()
		{
			warningText = "Found Deprecated Object: "+this.gameObject.GetNodePath ();
			Debug.LogWarning (warningText);
			// Example: the third object to start gets index 2 and draws 160 + 2 * 60 = 280 pixels
			// down.
			index = count++;
		}

		void OnGUI()
		{
			if (DrawWarnings){
				GUILayout.Space (Y_START+index*SPACING);
				GUILayout.Box (warningText);
				GUILayout.Box (Message);
			}
		}

		void OnDrawGizmos()
		{
			Gizmos.DrawIcon (this.transform.position, ICON_PATH, false);

			// Also draw a nice red outline to help identify the object visuall easily
			Gizmos.color = new Color (1.0f, 0.0f, 0.0f, 0.5f);
			Gizmos.DrawSphere (this.transform.position, 2.0f);
		}

	}
}
