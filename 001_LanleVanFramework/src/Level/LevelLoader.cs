using System;

namespace LanleVan.Framework.Level
{
    public abstract class LevelLoader
    {
        /// <summary>
        /// BuildMode None, and any mode not listed here, falls through to the ArgumentException.
        /// </summary>
        public static LevelLoader GetLevelLoader(Level level)
        {
            switch (level.BuildMode)
            {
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

        public LoadSynchronization Synchronization { get; set; }

        protected LevelLoader(Level level)
        {
            this.Level = level;
        }

        /// <summary>
        /// Does nothing by default. Neither subclass shown overrides it.
        /// </summary>
        public virtual void BeginLoad()
        {
        }
    }

    public class AssetBundleLevelLoader : LevelLoader
    {
        public AssetBundleLevelLoader(Level level) : base(level)
        {
        }
    }

    public class LocalLevelLoader : LevelLoader
    {
        public LocalLevelLoader(Level level) : base(level)
        {
        }
    }
}
