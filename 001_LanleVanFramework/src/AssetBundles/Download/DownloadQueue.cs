using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleVan.Framework.Extensions;

namespace LanleVan.Framework.AssetBundles.Download
{
	public class DownloadQueue : MonoBehaviour, IDownloadQueue, IDisposable
	{
		public const int DefaultMaxDownloads = 3;
		private Queue<AssetBundleContainer> _queue;
		private DownloadQueueWorker[] _loaders;
		private int _maxDownloads;

		public static DownloadQueue Create()
		{
			return Create(false);
		}

		public static DownloadQueue Create(bool dontDestroyOnLoad)
		{
			return Create(dontDestroyOnLoad, DefaultMaxDownloads);
		}

		/// <summary>
		/// AddComponent runs Awake, which creates the queue with the default limit; BuildLoaders
		/// then applies the requested limit and creates the workers, so queues should be built
		/// through Create.
		/// </summary>
		public static DownloadQueue Create(bool dontDestroyOnLoad, int maxNumDownloads)
		{
			if (maxNumDownloads <= 0)
				throw new InvalidOperationException("Maximum number of downloads must be set to a value greater than 0.");

			var go = new GameObject("_downloadQueue");
			if (dontDestroyOnLoad)
				DontDestroyOnLoad(go);

			DownloadQueue queue = go.AddComponent<DownloadQueue>();
			queue.BuildLoaders(maxNumDownloads);

			return queue;
		}

		public void Dispose()
		{
			StopAllCoroutines();
			Destroy(gameObject);
		}

		public AssetBundleContainer QueueAssetBundle(string url)
		{
			AssetBundleContainer container = AssetBundleDatabase.CreateInstance(url);
			QueueAssetBundle(container);
			return container;
		}

		public void QueueAssetBundle(AssetBundleContainer container)
		{
			if (container == null)
				throw new InvalidOperationException("AssetBundleContainer must not be null!");

			// Duplicates are checked only against containers still waiting, so a container that a
			// worker is already loading can be queued again.
			if (!_queue.Contains(container))
			{
				_queue.Enqueue(container);

				// The coroutine is started only when none is running; a running coroutine picks up
				// new items on its next pass.
				if (!IsDownloading)
					StartDownload();
			}
		}

		public bool IsDownloading { get; private set; }

		public int MaximumNumberOfDownloads
		{
			get { return _maxDownloads; }
			private set { _maxDownloads = value; }
		}

		void Awake()
		{
			_queue = new Queue<AssetBundleContainer>();
			MaximumNumberOfDownloads = DefaultMaxDownloads;
			IsDownloading = false;
		}
		
		void StartDownload()
		{
			if (_queue.Count > 0)
			{
				IsDownloading = true;
				StartCoroutine(DoDownload());
			}
		}

		IEnumerator DoDownload()
		{
			bool isFinished;
			do
			{
				while (_queue.Count > 0)
				{
					//! Activates any loaders that are not being used to download content.
					for (int i = 0; (_queue.Count > 0) && (i < _loaders.Length); i++)
					{
						// Each pass dequeues at most one container per idle worker: with 3 idle
						// workers and 5 queued containers, 3 start now and 2 wait for a later
						// frame.
						if (!_loaders[i].IsWorking)
							_loaders[i].Load(_queue.Dequeue());
					}

					yield return null; // We are done with our initial checks, so let it go for a frame to allow it to download.
				}

				// After the queue drains, the outer loop continues while any worker is busy, and
				// items queued in the meantime are handed out by the inner loop on the next pass.
				isFinished = true;
				for (int i = 0; i < _loaders.Length; i++)
				{
					if (_loaders[i].IsWorking)
					{
						isFinished = false;
						break;
					}
				}

				if (!isFinished)
					yield return null; // Again, wait for the downloads to finish and items to unpack.
			}
			while (!isFinished);

			// This is cleared only when the queue is empty and every worker is idle, so the next
			// QueueAssetBundle call starts a fresh coroutine.
			IsDownloading = false;
		}

		private void BuildLoaders(int maxNumDownloads)
		{
			MaximumNumberOfDownloads = maxNumDownloads;
			_loaders = new DownloadQueueWorker[_maxDownloads];
			for (int i = 0; i < _loaders.Length; i++)
			{
				var go = new GameObject("assetBundleLoader_" + i);
				go.ReparentTo(this.gameObject);
				_loaders[i] = go.AddComponent<DownloadQueueWorker>();
			}
		}
	}

	class DownloadQueueWorker : MonoBehaviour
	{
		private const string GenericErrorMessage = "An unknown error occurred. See the Unity3D console for the exact issue. More than likely the asset bundle was loaded twice without unloading it first.";
		private const string HeaderAssetName = "header";
		private WWW _www;
		private AssetBundleRequest _request;
		private IAssetBundleContainerSetter _container;

		public bool IsWorking { get; private set; }

		private bool IsDownloadComplete { get; set; }

		void Awake()
		{
			IsDownloadComplete = false;
			IsWorking = false;
		}

		public void Load(AssetBundleContainer container)
		{
			if (container == null)
				throw new InvalidOperationException("AssetBundleContainer must not be null!");

			// This stops a previous LoadCoroutine, which is started by name below, and the
			// previous WWW is disposed before the new container is taken on.
			StopAllCoroutines();

			_container = container;
			_container.RaiseDownloadStartedEvent();

			if (_www != null)
				_www.Dispose();
			_www = new WWW(_container.Location.ResolvedAddress);
			_request = null;

			IsWorking = true;
			IsDownloadComplete = false;
			StartCoroutine("LoadCoroutine");
		}

		IEnumerator LoadCoroutine()
		{
			while (!_www.isDone)
			{
				// Progress is pushed every frame while downloading; the container ignores values
				// that have not changed.
				_container.RaiseProgressUpdatedEvent(_www.progress);
				yield return null;
			}

			AssetBundle bundle = _www.assetBundle;
			if (string.IsNullOrEmpty(_www.error) && (bundle != null))
			{
				BundleHeaderTable header = null;

				// Scene bundles do not have a header since they can just load the asset.
				if (bundle.Contains(HeaderAssetName))
				{
					// Keeping the request in _request lets GetProgress include the header load in
					// its average.
					_request = bundle.LoadAsync(HeaderAssetName, typeof(BundleHeaderTable));
					yield return _request;

					header = (BundleHeaderTable)_request.asset;
				}

				_container.SetDownloadSuccessful(header, bundle);
			}
			else
			{
				// A bundle that arrived together with an error is unloaded, without its loaded
				// objects, before the failure is reported.
				if (bundle != null)
					bundle.Unload(false);

				if (!string.IsNullOrEmpty(_www.error))
					_container.SetDownloadFailed(_www.error);
				else
					_container.SetDownloadFailed(GenericErrorMessage);
			}

			// IsWorking is cleared only after the container has been told the outcome, so
			// DoDownload cannot finish before the completion or failure events have fired.
			IsWorking = false;
			IsDownloadComplete = true;
		}

		public float GetProgress()
		{
			float progress = 0.0f;
			if (_www == null)
				return 0.0f;

			// This averages download and header-load progress: a download at 0.5 gives 0.25, a
			// finished download with the header at 0.5 gives 0.75, and a finished download with no
			// header request gives (1 + 1) / 2 = 1.
			progress = _www.progress;
			if (_request != null)
				progress += _request.progress;
			else if (IsDownloadComplete)
				progress++;

			return progress / 2f; // Ensure progress ends at 100% and not 200%.
		}
	}
}
