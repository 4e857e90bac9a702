/*
 * Wraps one asset bundle fetched from a URL and lets callers look up, load and instantiate its
 * assets by their exported file name, or open it as a scene. A download worker fills it through
 * the explicit IAssetBundleContainerSetter methods. On success it stores the bundle and, when a
 * header table is given, builds the file-name-to-entry map; a null header marks a scene bundle.
 * Asset lookups turn a file name into the entry's GUID, which is the name passed to the bundle's
 * Load calls. Releasing goes through AssetBundleDatabase, whose reference count decides when the
 * bundle is really unloaded.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace LanleVan.Framework.AssetBundles
{
	public class AssetBundleContainer : IAssetBundleContainerSetter
	{
		//! Asset bundles from scenes cannot load assets in.
		private const string AssetErrorMessage = "Cannot load scenes from a 'assets' asset bundle!";
		private const string SceneBundleErrorMessage = "Cannot load assets from a scene asset bundle!";
		private const string CannotLoadAssetErrorMessage = "{0}: The requested asset does not exist in the bundle!";
		private const string BundleDisposed = "Asset bundle is in an disposed state!";

		private AssetBundle _bundle;
		/// <summary>
		/// Keyed by each entry's AssetHint; it stays null until a download succeeds with a header,
		/// so Count and GetFileNames report zero before then and for scene bundles.
		/// </summary>
		private Dictionary<string, AssetTableEntry> _filenameToAssetEntry;

		/// <summary>
		/// Each delegate is invoked with this container as its argument; the Raise methods check
		/// for null, so an event with no handlers is skipped.
		/// </summary>
		private AssetBundleActionHandler DownloadStarted;
		private AssetBundleActionHandler DownloadCompleted;
		private AssetBundleActionHandler DownloadFailed;
		private AssetBundleActionHandler ProgressUpdated;

		public AssetBundleContainer(string url)
		{
			if (string.IsNullOrEmpty(url))
				throw new InvalidOperationException("The specified URL must not be null or empty!");

			// A new container counts as pending: progress starts at zero, and only a setter call
			// from the worker clears IsDownloading.
			DownloadProgress = 0.0f;
			IsDownloading = true;
			Location = new AssetURL(url);
		}

		public bool IsSceneBundle { get; private set; }

		public bool IsDownloading { get; private set; }

		public float DownloadProgress { get; private set; }

		public URL Location { get; private set; }

		public bool Failed { get; private set; }

		/// <summary>
		/// This is only the negation of Failed, so it also reads true while a download is still
		/// running or before one has begun.
		/// </summary>
		public bool Succeeded { get { return !Failed; } }

		public string ErrorMessage { get; private set; }

		public int Count
		{
			get
			{
				if (_filenameToAssetEntry == null)
					return 0;
				else
					return _filenameToAssetEntry.Count;
			}
		}

		public object Tag { get; set; }

		public string[] GetFileNames()
		{
			int pos = 0;
			if (_filenameToAssetEntry == null)
				return new string[0];

			string[] filenames = new string[_filenameToAssetEntry.Count];

			// The order follows the dictionary's enumeration, not the order of the header's list.
			foreach (var kvp in _filenameToAssetEntry)
			{
				filenames[pos] = kvp.Key;
				pos++;
			}

			return filenames;
		}

		public Type GetAssetType(string fileName)
		{
			if (IsSceneBundle)
				throw new InvalidOperationException(SceneBundleErrorMessage);

			AssetTableEntry entry;
			if (!_filenameToAssetEntry.TryGetValue(fileName, out entry))
				throw new FileNotFoundException(string.Format(CannotLoadAssetErrorMessage, fileName));

			// Type.GetType resolves the stored type name and returns null, rather than throwing,
			// when no loaded assembly defines it.
			return Type.GetType(entry.AssetType);
		}

		public string GetGuid(string fileName)
		{
			if (IsSceneBundle)
				throw new InvalidOperationException(SceneBundleErrorMessage);

			AssetTableEntry entry;
			if (!_filenameToAssetEntry.TryGetValue(fileName, out entry))
				throw new FileNotFoundException(string.Format(CannotLoadAssetErrorMessage, fileName));

			return entry.AssetGuid;
		}

		public UnityEngine.Object CreateInstance(string fileName)
		{
			// Going through LoadAsset applies the scene-bundle, released-bundle and unknown-name
			// checks before Instantiate clones the asset.
			UnityEngine.Object asset = LoadAsset(fileName);
			if (asset == null)
				throw new FileNotFoundException(string.Format(CannotLoadAssetErrorMessage, fileName));

			return UnityEngine.Object.Instantiate(asset);
		}

		public UnityEngine.Object LoadAsset(string fileName)
		{
			RaiseExceptionIfAssetNotValid();

			AssetTableEntry entry;
			if (!_filenameToAssetEntry.TryGetValue(fileName, out entry))
				throw new FileNotFoundException(string.Format(CannotLoadAssetErrorMessage, fileName));

			// The bundle stores each asset under its GUID, so the exported file name serves only
			// as a key into the header table.
			return _bundle.Load(entry.AssetGuid);
		}

		public UnityEngine.Object LoadAssetByGuid(string guid)
		{
			RaiseExceptionIfAssetNotValid();

			// The header table is bypassed, so a GUID missing from the bundle shows up only as a
			// null result from Load.
			UnityEngine.Object asset = _bundle.Load(guid);
			if (asset == null)
				throw new FileNotFoundException(string.Format(CannotLoadAssetErrorMessage, guid));

			return asset;
		}

		public AssetBundleRequest LoadAssetAsync(string fileName)
		{
			RaiseExceptionIfAssetNotValid();

			AssetTableEntry entry;
			if (!_filenameToAssetEntry.TryGetValue(fileName, out entry))
				throw new FileNotFoundException(string.Format(CannotLoadAssetErrorMessage, fileName));

			// The header's recorded type is passed so that the async request looks up the GUID as
			// that type.
			return _bundle.LoadAsync(entry.AssetGuid, Type.GetType(entry.AssetType));
		}

		public T LoadAsset<T>(string fileName) where T : UnityEngine.Object
		{
			RaiseExceptionIfAssetNotValid();

			AssetTableEntry entry;
			if (!_filenameToAssetEntry.TryGetValue(fileName, out entry))
				throw new FileNotFoundException(string.Format(CannotLoadAssetErrorMessage, fileName));

			return (T)_bundle.Load(entry.AssetGuid, typeof(T));
		}

		public T LoadAndInstantiate<T>(string assetPath, bool dontDestroyOnLoad)
			where T : Component
		{
			// The asset is loaded as a GameObject prefab, and its root must carry a T because
			// GetComponent below searches only the instance's root object.
			UnityEngine.Object asset = this.LoadAsset<GameObject>(assetPath);
			if (asset == null)
			{
				throw new Exception(string.Format("Unable to load '{0}' asset from the asset bundle '{1}'",
					assetPath, this));
			}

			GameObject instance = (GameObject)UnityEngine.Object.Instantiate(asset);
			// Only the new instance survives level loads; the loaded prefab asset itself is not
			// marked.
			if (dontDestroyOnLoad)
				UnityEngine.Object.DontDestroyOnLoad(instance);

			T component = instance.GetComponent<T>();
			if (component == null)
			{
				throw new Exception(string.Format("Unable to find the specified component in the loaded asset '{0}'.",
					assetPath));
			}

			return component;
		}

		public void LoadScene()
		{
			if (!IsSceneBundle)
				throw new InvalidOperationException(AssetErrorMessage);

			// Scene bundles are opened by level name, not through _bundle: a URL ending in
			// Level1.unity3d loads the level Level1.
			Application.LoadLevel(Location.FileNameWithoutExtension);
		}

		public AsyncOperation LoadSceneAsync()
		{
			if (!IsSceneBundle)
				throw new InvalidOperationException(AssetErrorMessage);

			return Application.LoadLevelAsync(Location.FileNameWithoutExtension);
		}

		public void UnloadBundle(bool unloadAllObjects)
		{
			// Only the last user's release unloads the bundle; earlier calls just drop one
			// reference. A release while downloading or after a failure drops its reference too.
			if (AssetBundleDatabase.UnloadInstance(this) && _bundle != null)
			{
				_bundle.Unload(unloadAllObjects);
				_bundle = null;
			}
		}

		public void UnloadBundle()
		{
			UnloadBundle(false);
		}

		public override string ToString()
		{
			return Location.BaseAddress;
		}

		public void AddDownloadStartedHandler(AssetBundleActionHandler handler)
		{
			DownloadStarted += handler;
		}

		public void RemoveDownloadStartedHandler(AssetBundleActionHandler handler)
		{
			DownloadStarted -= handler;
		}

		public void AddDownloadCompletedHandler(AssetBundleActionHandler handler)
		{
			DownloadCompleted += handler;
		}

		public void RemoveDownloadCompletedHandler(AssetBundleActionHandler handler)
		{
			DownloadCompleted -= handler;
		}

		public void AddProgressUpdateddHandler(AssetBundleActionHandler handler)
		{
			ProgressUpdated += handler;
		}

		public void RemoveProgressUpdatedHandler(AssetBundleActionHandler handler)
		{
			ProgressUpdated -= handler;
		}

		public void AddDownloadFailedHandler(AssetBundleActionHandler handler)
		{
			DownloadFailed += handler;
		}

		public void RemoveDownloadFailedHandler(AssetBundleActionHandler handler)
		{
			DownloadFailed -= handler;
		}

		void IAssetBundleContainerSetter.SetDownloadSuccessful(BundleHeaderTable header, UnityEngine.AssetBundle bundle)
		{
			if (header != null)
			{
				//! Setup the mapping between the exported filename and used asset.
				_filenameToAssetEntry = new Dictionary<string, AssetTableEntry>();
				// When two header entries share an AssetHint, Dictionary.Add throws on the second
				// one, which is logged and skipped, so the first entry keeps the name.
				foreach (var entry in header.Assets)
				{
					try
					{
						_filenameToAssetEntry.Add(entry.AssetHint, entry);
					}
					catch (ArgumentException)
					{
						Debug.LogWarning(string.Format("Warning: Asset Bundle '{0}' contains '{1}' more than once.",
							Location.BaseAddress, entry.AssetHint));
					}
				}

				IsSceneBundle = false;
			}
			else
			{
				IsSceneBundle = true;
			}

			// The bundle is stored after the map is built and before the events fire, so handlers
			// see a fully set up container.
			_bundle = bundle;
			Failed = false;
			IsDownloading = false;

			(this as IAssetBundleContainerSetter).RaiseProgressUpdatedEvent(1.0f);
			RaiseDownloadCompletedEvent();
		}

		void IAssetBundleContainerSetter.SetDownloadFailed(string errorMessage)
		{
			IsDownloading = false;
			Failed = true;
			ErrorMessage = errorMessage;

			RaiseDownloadFailedEvent();
		}

		/// <summary>
		/// The worker calls this every frame while its WWW is downloading, and the success path
		/// calls it once with 1.0.
		/// </summary>
		void IAssetBundleContainerSetter.RaiseProgressUpdatedEvent(float progress)
		{
			//! Do not raise the event unless something has actually changed.
			if (DownloadProgress == progress)
				return;

			DownloadProgress = progress;
			if (ProgressUpdated != null)
				ProgressUpdated(this);
		}

		void IAssetBundleContainerSetter.RaiseDownloadStartedEvent()
		{
			if (DownloadStarted != null)
				DownloadStarted(this);
		}

		private void RaiseDownloadCompletedEvent()
		{
			if (DownloadCompleted != null)
				DownloadCompleted(this);
		}

		private void RaiseDownloadFailedEvent()
		{
			if (DownloadFailed != null)
				DownloadFailed(this);
		}

		/// <summary>
		/// This guards every asset load: scene bundles have no asset table, and a null _bundle
		/// means the bundle was released through UnloadBundle or never arrived.
		/// </summary>
		private void RaiseExceptionIfAssetNotValid()
		{
			if (IsSceneBundle)
				throw new InvalidOperationException(SceneBundleErrorMessage);

			if (_bundle == null)
				throw new InvalidOperationException(BundleDisposed);
		}
	}
}
