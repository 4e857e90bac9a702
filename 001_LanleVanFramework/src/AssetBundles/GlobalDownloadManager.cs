/*
 * Runs asset bundle downloads through one shared queue that belongs to a singleton manager.
 * Initialize creates a DownloadQueue capped at MAX_DOWNLOADS, parents it under the manager's
 * object and only then marks the manager ready. The queue is disposed when that object is
 * destroyed. The static QueueAssetBundle overloads attach completion and failure handlers to a
 * container and send it to the queue only for the first reference to its base address. The static
 * properties go through Instance, so they throw until the manager has been initialized.
 */
using LanleVan.Framework.AssetBundles.Download;
using LanleVan.Framework.Extensions;
using LanleVan.Framework.Log;
using LanleVan.Framework.Managers;
using UnityEngine;

namespace LanleVan.Framework.AssetBundles
{
    public class GlobalDownloadManager
        : BaseSingletonManager<GlobalDownloadManager>
	{
        private const string _name = "_globalDownloadManager";
        public override string ObjectName { get { return _name; } }

        private const int MAX_DOWNLOADS = 8;

        // Singleton.
        private GlobalDownloadManager()
        { 
        }

        DownloadQueue _queue = null;

        public override void Initialize()
        {            
            base.Initialize();

            _queue = DownloadQueue.Create(true, MAX_DOWNLOADS);
            _queue.gameObject.ReparentTo(gameObject);
            
            // Set after the queue exists, so CheckStatus reports Ready only once the static
            // members can reach _queue.
            IsReady = true;
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        void OnDestroy()
        {
            // The guard covers an object destroyed before Initialize ever created the queue.
            if(_queue != null)
                _queue.Dispose();
        }

        public static AssetBundleContainer QueueAssetBundle(AssetBundleActionHandler OnDownloadCompleted, AssetBundleActionHandler OnDownloadFailed, string url)
        {
            AssetBundleContainer container = AssetBundleDatabase.CreateInstance(url);
            return QueueAssetBundle(OnDownloadCompleted, OnDownloadFailed, container);
        }

        public static AssetBundleContainer QueueAssetBundle(AssetBundleActionHandler OnDownloadCompleted, AssetBundleActionHandler OnDownloadFailed, AssetBundleContainer container)
        {
            container.AddDownloadCompletedHandler(OnDownloadCompleted);
            container.AddDownloadFailedHandler(OnDownloadFailed);

            // A count of 1 means this is the only container for the address, so it alone triggers
            // a download. With a higher count and a download still running, only the handlers are
            // added here. With it finished, the matching handler runs immediately.
            int numInstances = AssetBundleDatabase.GetReferenceCount(container.Location.BaseAddress);

            if(numInstances == 1)
            {
                GlobalDownloadManager.Instance._queue.QueueAssetBundle(container);
            }
            else if(!container.IsDownloading)
            {
                if (container.Succeeded)
                    OnDownloadCompleted(container);
                else
                    OnDownloadFailed(container);
            }
            
            return container;
        }

        public static bool IsDownloading 
        {
            get 
            { 
                return GlobalDownloadManager.Instance._queue.IsDownloading;
            } 
        }

        public static int MaximumNumberOfDownloads
        {
            get
            {
                return GlobalDownloadManager.Instance._queue.MaximumNumberOfDownloads;
            }
        }
	}
}
