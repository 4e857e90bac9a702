/*
 * Enumerates level build modes: None, Local or AssetBundle.
 */
using UnityEngine;
using LanleVan.Framework.AssetBundles;
using LanleVan.Framework.AssetBundles.Download;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Log;
using LanleVan.Framework.Extensions;

namespace LanleVan.Framework.Level
{
    public enum LevelBuildMode
    {
        None,
        Local,
        AssetBundle
    }

}
