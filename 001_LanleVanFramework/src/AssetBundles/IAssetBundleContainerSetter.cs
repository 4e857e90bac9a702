/*
 * Lets other code read a container's URL, record a successful download with its header and bundle
 * or a failure message, and raise start and progress events.
 */
using UnityEngine;
using LanleVan.Framework;

namespace LanleVan.Framework.AssetBundles
{
    public interface IAssetBundleContainerSetter
    {
        URL Location { get; }
        void SetDownloadSuccessful(BundleHeaderTable header, AssetBundle bundle);
        void SetDownloadFailed(string errorMessage);
        void RaiseProgressUpdatedEvent(float progress);
        void RaiseDownloadStartedEvent();
    }
}
