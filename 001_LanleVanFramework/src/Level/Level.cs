/*
 * Describes one level entry: where its scene lives, how it is built and whether it is enabled,
 * with the ID taken from the file name in its path.
 */
using System;
using System.IO;

namespace LanleVan.Framework.Level
{
    [Serializable]
    public class Level
    {
        public string Path;
        public string LevelID;
        public bool Enabled;
        public LevelBuildMode BuildMode;

        public Level(string path, LevelBuildMode buildMode)
        {
            this.Enabled = true;
            this.BuildMode = buildMode;
            this.Path = path;
            // "Scenes/Forest.unity" gives the ID "Forest".
            this.LevelID = System.IO.Path.GetFileNameWithoutExtension(Path);
        }

        public override string ToString()
        {
            return string.Format("'{0}' from path '{1}' with build mode '{2}'", LevelID, Path, BuildMode);
        }
    }
}
