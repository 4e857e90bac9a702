/*
 * Keeps one shared AssetBundleContainer per URL string, together with a count of how many callers
 * hold it. CreateInstance either returns the existing container and bumps its count, or creates a
 * new one with a count of 1. UnloadInstance drops one count and removes the entry when the count
 * reaches zero, returning true so that the container unloads its bundle. Both maps are keyed by
 * the container's BaseAddress, which is the URL exactly as given, so differently spelled URLs for
 * the same file get separate containers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace LanleVan.Framework.AssetBundles
{
	public static class AssetBundleDatabase
	{
		private static Dictionary<string, AssetBundleDatabaseEntry> _entries;
		private static Dictionary<string, int> _references;

		static AssetBundleDatabase()
		{
			_entries = new Dictionary<string, AssetBundleDatabaseEntry>();
			_references = new Dictionary<string, int>();
		}

		public static int GetReferenceCount(string url)
		{
			// A URL that was never registered, or was already removed, reports 0 rather than
			// throwing.
			if (_references.ContainsKey(url))
				return _references[url];
			else
				return 0;
		}

		public static AssetBundleContainer CreateInstance(string url)
		{
			AssetBundleContainer container;
			if (_entries.ContainsKey(url))
			{
				// The container is shared, so each CreateInstance call needs a matching
				// UnloadBundle before the bundle is really unloaded.
				_references[url]++;
				return _entries[url].AssetBundle;
			}
			else
			{
				container = new AssetBundleContainer(url);

				AddInstance(container);
				return container;
			}
		}

		public static bool UnloadInstance(AssetBundleContainer container)
		{
			string key = container.Location.BaseAddress;
			if (_entries.ContainsKey(key) && _entries[key].AssetBundle == container)
			{
				// A key with no entry, or with another container, is ignored, so releasing an
				// already removed container returns false.
				_references[key]--;
				if (_references[key] == 0)
				{
					RemoveInstance(container);
					return true;
				}
			}

			return false;
		}

		private static void AddInstance(AssetBundleContainer container)
		{
			string key = container.Location.BaseAddress;
			_references.Add(key, 1);
			_entries.Add(key, new AssetBundleDatabaseEntry(container));
		}

		private static bool RemoveInstance(AssetBundleContainer container)
		{
			string key = container.Location.BaseAddress;
			_references.Remove(key);
			return _entries.Remove(key);
		}


		public static List<AssetBundleDatabaseEntry> GetLoadedBundles()
		{
			var sortedCollection = new List<AssetBundleDatabaseEntry>();
			var comparer = new ElapsedTimeComparer();

			foreach (var kvp in _entries)
			{
				// Inserting each entry at its BinarySearch position keeps the list sorted as it
				// grows, so it ends with the longest-alive bundles first.
				int index = sortedCollection.BinarySearch(kvp.Value, comparer);
				
				// If not found, the BinarySearch() function returns the bitwise-compliment
				//! of the location to insert, so fix that list up.
				if (index < 0)
					index = ~index;

				sortedCollection.Insert(index, kvp.Value);
			}

			return sortedCollection;
		}

		private class ElapsedTimeComparer : IComparer<AssetBundleDatabaseEntry>
		{
			public int Compare(AssetBundleDatabaseEntry x, AssetBundleDatabaseEntry y)
			{
				// The arguments are reversed to sort in descending order: an entry alive for 10 s
				// sorts before one alive for 2 s.
				return y.AliveTime.CompareTo(x.AliveTime);
			}
		}
	}

	public class AssetBundleDatabaseEntry
	{
		public AssetBundleDatabaseEntry(AssetBundleContainer container)
		{
			AssetBundle = container;
			CreationTime = DateTime.Now;

			// Web player builds get no FileInfo, so the property stays null there.
			if (Application.platform != RuntimePlatform.WindowsWebPlayer &&
				Application.platform != RuntimePlatform.OSXWebPlayer)
			{
				string filepath = AssetBundle.Location.ResolvedAddress.Replace("file://", "");
				FileInfo = new FileInfo(filepath);
			}
		}

		public AssetBundleContainer AssetBundle { get; private set; }

		public DateTime CreationTime { get; private set; }

		public TimeSpan AliveTime { get { return DateTime.Now - CreationTime; } }

		public FileInfo FileInfo { get; private set; }
	}
}
