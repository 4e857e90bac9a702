/*
 * Provides a lazily loaded asset that lists the levels and looks them up by ID. The first Instance
 * access loads the asset from Resources and builds the ID table and name list, and later calls
 * reuse them. Category filters turn wildcard path patterns into name lists cached on each filter,
 * and ignore patterns decide which paths count as valid.
 */
using LanleVan.Framework.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace LanleVan.Framework.Level
{
    public class LevelListing : ScriptableObject
    {
        public const string LEVEL_LISTING_PATH = "Levels";
        private static LevelListing instance;

        public Level[] Levels;

        public string[] PathIgnorePatterns = new string[0];
        public CategoryFilter[] CategoryFilters = new CategoryFilter[0];

        public string[] LevelNames { get; private set; }
        public Dictionary<string, Level> LevelTable { get; private set; }

        public static LevelListing Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Resources.Load(LEVEL_LISTING_PATH, typeof(LevelListing)) as LevelListing;
                    instance.Initialize();
                }

                return instance;
            }
        }

        void Initialize()
        {
            // Only enabled levels whose build mode is not None enter the table; when two paths
            // share a file name, the first one in Levels wins and the later one is dropped.
            LevelTable = new Dictionary<string, Level>();

            List<string> levelNames = new List<string>();
            for (int i = 0; i < Levels.Length; ++i)
            {
                if (Levels[i].Enabled && Levels[i].BuildMode != LevelBuildMode.None)
                {
                    string id = Path.GetFileNameWithoutExtension(Levels[i].Path);
                    if (!LevelTable.ContainsKey(id))
                    {
                        levelNames.Add(id);
                        LevelTable.Add(id, Levels[i]);
                    }
                }
            }

            LevelNames = levelNames.ToArray();
        }

        public string[] GetFilteredNames(int filterIndex)
        {
            // An index of -1, or one past the end, means no filter and returns the full name list.
            if (filterIndex == -1 || filterIndex >= CategoryFilters.Length)
            {
                return LevelNames;
            }

            var filter = CategoryFilters[filterIndex];
            // The list is computed once per filter and stored on it; because CategoryFilter is a
            // class, the cache persists in the array.
            if (filter.FilteredNames == null)
            {
                var names = new List<string>();
                // Unlike LevelNames, this scans every entry, including disabled ones and those
                // with build mode None.
                for (int i = 0; i < Levels.Length; ++i)
                {
                    string path = Levels[i].Path;
                    for (int j = 0; j < filter.Patterns.Length; ++j)
                    {
                        string pattern = filter.Patterns[j];
                        if (StringUtil.MatchWildcardString(pattern, path))
                        {
                            names.Add(Levels[i].LevelID);
                            // Stops at the first matching pattern, so a level appears at most once
                            // per filter.
                            break;
                        }
                    }
                }

                filter.FilteredNames = names.ToArray();
            }

            return filter.FilteredNames;
        }

        /// <summary>
        /// A path is valid unless it matches an ignore pattern; an empty pattern list accepts every
        /// path.
        /// </summary>
        public bool ValidPath(string path)
        {
            foreach (string pattern in PathIgnorePatterns)
            {
                if (StringUtil.MatchWildcardString(pattern, path))
                {
                    return false;
                }
            }

            return true;
        }

        public bool LevelExists(string levelName)
        {
            return LevelTable.ContainsKey(levelName);
        }

        public Level GetLevel(string levelName)
        {
            if (LevelExists(levelName))
                return LevelTable[levelName];
            else
                return null;
        }

        [Serializable]
        public class CategoryFilter
        {
            public string Name;
            public string[] Patterns;

            [NonSerialized]
            internal string[] FilteredNames = null;

            /// <summary>
            /// Copies the name and the patterns into a new array but leaves FilteredNames null, so
            /// the copy builds its own cache.
            /// </summary>
            public CategoryFilter(CategoryFilter other)
            {
                this.Name = other.Name;
                this.Patterns = new string[other.Patterns.Length];
                for(int i = 0; i < Patterns.Length; ++i)
                    Patterns[i] = other.Patterns[i];
            }
        }
    }
}
