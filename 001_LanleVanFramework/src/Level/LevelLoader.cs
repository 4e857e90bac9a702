/*
 * Picks and runs the loader for a level according to its build mode. Local levels load their scene
 * by ID. Bundle levels queue a download of Level.Path and load the scene from the bundle when it
 * arrives. Synchronization chooses synchronous or asynchronous loading, and Auto is treated as
 * synchronous.
 */
using System;
using LanleVan.Framework.AssetBundles;
using LanleVan.Framework.Log;
using UnityEngine;

namespace LanleVan.Framework.Level
{
    public abstract class LevelLoader
    {
        public static LevelLoader GetLevelLoader(Level level)
        {
            switch (level.BuildMode)
            {
                // None falls through to the exception, as does any mode not listed here.
                case LevelBuildMode.None:
                {
                    break;
                }
                case LevelBuildMode.Local:
                {
                    return new LocalLevelLoader(level);
                }
                case LevelBuildMode.AssetBundle:
                {
                    return new AssetBundleLevelLoader(level);
                }
            }

            throw new ArgumentException("No Level Loader available for this level.");
        }

        public enum LoadSynchronization
        {
            Auto,
            Synchronous,
            Asynchronous,
        }

        public Level Level { get; protected set; }

        /// <summary>
        /// This is read when loading happens rather than at construction, so set it before
        /// BeginLoad; the bundle loader reads it only once the download completes.
        /// </summary>
        public LoadSynchronization Synchronization { get; set; }

        protected LevelLoader(Level level)
        {
            this.Level = level;
        }

        /// <summary>
        /// Starts loading the level; each loader overrides it.
        /// </summary>
        public virtual void BeginLoad()
        {
        }
    }

    public class AssetBundleLevelLoader : LevelLoader
    {
        private static Notify Log = Notify.GetInstance(typeof(AssetBundleLevelLoader));

        public AssetBundleLevelLoader(Level level) : base(level)
        {
        }

        /// <summary>
        /// Queues the level's bundle and loads its scene once the download completes.
        /// </summary>
        public override void BeginLoad()
        {
            GlobalDownloadManager.QueueAssetBundle(OnDownloadCompleted, OnDownloadFailed, Level.Path);
        }

        private void OnDownloadCompleted(AssetBundleContainer container)
        {
            if (Synchronization == LoadSynchronization.Asynchronous)
                container.LoadSceneAsync();
            else
                container.LoadScene();
        }

        private void OnDownloadFailed(AssetBundleContainer container)
        {
            // A failure is only logged, and no scene load starts.
            Log.Error("Level {0} failed to download: {1}", Level, container.ErrorMessage);
        }
    }

    public class LocalLevelLoader : LevelLoader
    {
        public LocalLevelLoader(Level level) : base(level)
        {
        }

        public override void BeginLoad()
        {
            // Loads by LevelID, the scene name, rather than by Path.
            if (Synchronization == LoadSynchronization.Asynchronous)
                Application.LoadLevelAsync(Level.LevelID);
            else
                Application.LoadLevel(Level.LevelID);
        }
    }
}
