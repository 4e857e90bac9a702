/*
 * Records running coroutines in static collections so they can be listed and stopped per
 * MonoBehaviour. Each StartTrackedCoroutine runs a wrapper on the caller that registers a record,
 * yields on the real coroutine and removes the record afterwards. Enumerator routines get a new
 * record per start. Named routines share one record per caller and name, whose refCount counts
 * running repeats and which enters routines once per repeat. The Stop methods remove records and
 * zero refCounts themselves before stopping the Unity coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using LanleVan.Framework.Extensions;
using UnityEngine;

namespace LanleVan.Framework.Concurrency
{
	public class TrackedCoroutine
	{
		// List of all active Tracked Corouintes in the game.
		public static List<TrackedCoroutine> routines = new List<TrackedCoroutine>();

		// Used for IEnumerator routines

		public int refCount;
		/// <summary>
		/// Copied at construction so the window can still label a record after its caller object is
		/// destroyed.
		/// </summary>
		public string callerName;
		public MonoBehaviour caller;
		public IEnumerator routine;

		// Used for routines started by name

		public string functionName;
		/// <summary>
		/// Entries are never removed, so a record is reused by later starts of the same name on the
		/// same caller.
		/// </summary>
		public static Dictionary<MonoBehaviour, Dictionary<string, TrackedCoroutine>> stringCalls = new Dictionary<MonoBehaviour, Dictionary<string, TrackedCoroutine>>();

		public static void StopAllTrackedCoroutines(MonoBehaviour caller)
		{
			if(stringCalls.ContainsKey(caller))
			{
				foreach(KeyValuePair<string, TrackedCoroutine> pair in stringCalls[caller])
				{
					// Named records stay in stringCalls with refCount reset, ready for the next
					// start.
					pair.Value.refCount = 0;
				}
			}
			// The stopped wrappers never clear their entries, so every entry of this caller goes
			// here: enumerator-based ones and each repeat of a named one.
			routines.RemoveAll(tc => ReferenceEquals(tc.caller, caller));
			// This also halts the wrappers, since they run on the same caller.
			caller.StopAllCoroutines();
		}

		public static void StopTrackedCoroutine(MonoBehaviour caller, string name)
		{
			if(stringCalls.ContainsKey(caller))
			{
				if(stringCalls[caller].ContainsKey(name))
				{
					// The stopped wrappers never clear their entries, so each repeat goes here.
					TrackedCoroutine tc = stringCalls[caller][name];
					routines.RemoveAll(r => r == tc);
					tc.refCount = 0;
				}
			}
			caller.StopCoroutine(name);
		}

		//
		// Procs
		//
		public static Coroutine StartTrackedCoroutine(MonoBehaviour caller, string name)
		{
			return caller.StartCoroutine(InternalRoutine(caller, name));
		}

		public static Coroutine StartTrackedCoroutine(MonoBehaviour caller, string name, object value)
		{
			return caller.StartCoroutine(InternalRoutine(caller, name, value));
		}

		public static Coroutine StartTrackedCoroutine(MonoBehaviour caller, IEnumerator routine)
		{
			return caller.StartCoroutine(InternalRoutine(caller, routine));
		}


		//
		// Internal Functions
		//
		private static IEnumerator InternalRoutine(MonoBehaviour caller, IEnumerator routine)
		{
			TrackedCoroutine tc = new TrackedCoroutine(caller, routine);
			routines.Add(tc);
			// The wrapper waits here until the inner coroutine ends, then removes this exact
			// record.
			yield return caller.StartCoroutine(routine);
			routines.Remove(tc);
		}

		private static IEnumerator InternalRoutine(MonoBehaviour caller, string name)
		{
			TrackedCoroutine tc = LogNamedCall(caller, name);
			yield return caller.StartCoroutine(name);
			ClearNamedCall(tc);
		}

		private static IEnumerator InternalRoutine(MonoBehaviour caller, string name, object value)
		{
			TrackedCoroutine tc = LogNamedCall(caller, name);
			yield return caller.StartCoroutine(name, value);
			ClearNamedCall(tc);
		}

		private static TrackedCoroutine LogNamedCall(MonoBehaviour caller, string name)
		{
			if (!stringCalls.ContainsKey(caller))
				stringCalls.Add(caller, new Dictionary<string, TrackedCoroutine>());

			// A fresh record is built every call but dropped when one exists. Example: starting
			// "Spawn" twice on one caller gives one record with refCount 2, listed twice in
			// routines.
			TrackedCoroutine tc = new TrackedCoroutine(caller, name);
			
			if(stringCalls[caller].ContainsKey(name))
				tc = stringCalls[caller][name];

			tc.refCount++;
			if (!stringCalls[caller].ContainsKey(name))
			{
				stringCalls[caller].Add(name, tc);
			}
			routines.Add(tc);

			return tc;
		}

		private static void ClearNamedCall(TrackedCoroutine tc)
		{
			routines.Remove(tc);
			tc.refCount--;
		}

		public TrackedCoroutine(MonoBehaviour caller, IEnumerator routine)
		{
			this.caller = caller;
			this.routine = routine;
			// Reads caller.name, so caller must not be null.
			this.callerName = caller.name;
		}

		public TrackedCoroutine(MonoBehaviour caller, string name)
		{
			this.caller = caller;
			this.functionName = name;
			this.callerName = caller.name;
		}
	}
}
