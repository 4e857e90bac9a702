/*
 * Debug window that lists every record in TrackedCoroutine.routines. Toggle, a console command,
 * destroys the window object if one exists by name, or else creates a persistent one carrying this
 * component. Its Awake adds a GUIWindow wired to the draw callback and Close. Each record shows
 * the caller's node path, or its saved name once the caller is gone, plus the enumerator text or
 * the coroutine name.
 */
using LanleVan.Framework.DebugConsole;
using LanleVan.Framework.Extensions;
using LanleVan.Framework.OnGUI;
using UnityEngine;

// Small window to track coroutines
namespace LanleVan.Framework.Concurrency
{
	public class TrackedCoroutineWindow : MonoBehaviour
	{
		static readonly string gameObjectName = "CoroutineWindow";
		GUIWindow guiWindow;

		public void Awake()
		{
			guiWindow = gameObject.AddComponent<GUIWindow>();
			guiWindow.Init( "Coroutines", new Rect(100, 10, 500, 400),DrawDebugWindow, null, Close);
		}

		[CommandDescription("Toggles a debug window that lets you track specific coroutines.")]
		public static void Toggle()
		{
			// Found by name, so any object called CoroutineWindow counts as the open window.
			GameObject older = GameObject.Find(gameObjectName);
			if(older != null)
			{
				GameObject.Destroy(older);
			}
			else
			{
				GameObject go = new GameObject(gameObjectName);
				// Kept across scene loads so tracking stays visible during transitions.
				GameObject.DontDestroyOnLoad(go);

				go.AddComponent<TrackedCoroutineWindow>();
			}
		}

		public static void Close()
		{
			GameObject go = GameObject.Find(gameObjectName);
			if (go != null)
				GameObject.Destroy(go);
		}

		void DrawDebugWindow(bool expanded, Rect innerRect)
		{
			if (expanded)
			{
				GUILayout.Space(20);

				guiWindow.Scroll = GUILayout.BeginScrollView(guiWindow.Scroll);
				foreach (TrackedCoroutine tc in TrackedCoroutine.routines)
				{
					GUILayout.BeginVertical("", GUI.skin.box);
					// Destroyed Unity objects compare equal to null, so callers destroyed since
					// recording fall to the orphaned label.
					if(tc.caller != null)
						GUILayout.Label("MonoBehaviour : " + tc.caller.gameObject.GetNodePath());
					else
						GUILayout.Label("MonoBehaviour [orphaned] : " + tc.callerName);
					if (tc.routine != null)
						GUILayout.Label(tc.routine.ToString());
					else
						GUILayout.Label("string " + tc.functionName);
					GUILayout.EndVertical();
					GUILayout.Space(10);
				}
				GUILayout.EndScrollView();
			}
		}
	}
}
