/*
 * Delegate type for callbacks that are handed an AssetBundleContainer as sender.
 */
using UnityEngine;
using LanleVan.Framework;

namespace LanleVan.Framework.AssetBundles
{
    public delegate void AssetBundleActionHandler(AssetBundleContainer sender);
}
