using System;
using UnityEngine;
using LanleVan.Framework.AssetBundles;

namespace LanleVan.Framework.AssetBundles.Download
{
    /// <summary>
    /// Queue of asset bundle downloads, disposable to release its resources.
    /// </summary>
    public interface IDownloadQueue : IDisposable
    {
        /// <summary>
        /// Queues an AssetBundleContainer object by URL. If the object
        /// is already queued, you will be returned the same AssetBundleContainer
        /// object as you received last time.
        /// </summary>
        AssetBundleContainer QueueAssetBundle(string url);

        /// <summary>
        /// Queues an AssetBundleContainer object. If it's already queued, like
        /// the other method, you will get your original object back.
        /// </summary>
        void QueueAssetBundle(AssetBundleContainer container);

        /// <summary>
        /// True if the queue is currently downloading objects.
        /// </summary>
        bool IsDownloading { get; }

        /// <summary>
        /// The maximum number of downloads.
        /// </summary>
        int MaximumNumberOfDownloads { get; }

    }
}
