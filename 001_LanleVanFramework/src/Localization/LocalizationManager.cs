/*
 * Holds one loaded language's localization strings in a single shared instance and answers lookups
 * from them. SetLanguage records the database flag and the language, then Load reads every JSON
 * TextAsset under Localization/<language>/JSONTextData into a string-keyed dictionary. Only when
 * the flag is set does Load also read LocalizationTextList assets under LocalizedTextData into a
 * Guid-keyed dictionary. String-key lookups pass the key through the pre-filter and matched values
 * through the post-filter, and unknown keys yield a default text. Lookups and UseDatabase throw
 * until SetLanguage has run, while EditorGetText reads single files directly through a one-file
 * cache.
 */
using UnityEngine;

using LanleVan.Framework.Extensions;
using System;
using System.Collections.Generic;
using LanleVan.Framework.Log;
using LanleVan.Framework.Utility;

using JsonFx.Json;

namespace LanleVan.Framework.Localization
{
	// - Run SetLanguage() with a language folder entry
	// - Call GetValue(key)
	/// <summary>
	/// The LocalizationManager loads the localization files for a given language. All localization files
	/// are contained in a 'Localization' folder organized by language folder. The LocalizationManager
	/// offers a single point of access to this data that is language agnostic.
	/// </summary>
	public class LocalizationManager
	{
        /// <summary>
        /// Maps one string to another; both filter properties start as the identity filter.
        /// </summary>
        public delegate string LocalizationFilter(string input);

        /// <summary>
        /// Private, so the static _instance is the only object; the identity filters let lookups
        /// run without any filter being assigned.
        /// </summary>
        private LocalizationManager()
        {
            _useDatabaseSet = false;
            IsReady = false;
            PreLocalizationFilter = DoNothingFilter;
            PostLocalizationFilter = DoNothingFilter;
        }

        private static Log.Notify Log = Notify.GetInstance(typeof(LocalizationManager));
        private string DoNothingFilter(string input)
        {
            return input;
        }

        /// <summary>
        /// Created once when the type is first initialized and never replaced.
        /// </summary>
        public static LocalizationManager Instance { get { return _instance; } }

		public LocalizationFilter PreLocalizationFilter { get; set; }
        public LocalizationFilter PostLocalizationFilter { get; set; }

        /// <summary>
        /// Load sets this false on entry and true only after both loaders return, so it stays false
        /// if a load throws.
        /// </summary>
        public bool IsReady;

		/// <summary>
		/// Set the current language file to load. This function will read all json files in the given
        /// folder, and use them as the default localization strings.
		/// </summary>
		/// <param name="lang">Language.</param>
        public void SetLanguage(string lang, bool useDatabase=false)
        {
            // A repeated call with the same language only warns; it still reloads everything.
            if (IsReady && _currentLanguage == lang)
	        {
                UnityEngine.Debug.LogWarning("Unnecessary SetLanguage Called.");
            }

            // Must be set before Load, because Load reads UseDatabase and its getter throws until
            // it has been assigned.
            UseDatabase = useDatabase;
            if (useDatabase) UnityEngine.Debug.Log("Using localization database.");

            _currentLanguage = lang;

			// Once we have our new language, we need to load the newly loaded data
            string folderPath = PathUtil.CombineAssetPaths(new[] { _PathToLocalizationFolder, _currentLanguage });
            // For lang "fr-fr" the folder combines "Localization" and "fr-fr"; Load then appends
            // the JSONTextData and LocalizedTextData subfolders.
            Load(folderPath);
        }

        private const string _PathToLocalizationFolder = "Localization";
        private const string _DefaultLanguage = "en-us";

        /// <summary>
        /// One-entry cache for EditorGetText: the path last read and its parsed pairs; the empty
        /// name means nothing is cached yet.
        /// </summary>
        private string lastEditorFileName = "";
        private Dictionary<string,string> lastEditorFileData;

		public bool ContainsKey(string key)
		{
			// Throws only before the first load; after a load that found no files the dictionary
			// exists but is empty, so this returns false.
			if (_jsonData == null)
			{
				throw new InvalidOperationException("LocalizationManager not initialized. Call SetLanguage() first.");
			}

			return _jsonData.ContainsKey(key);
		}

        /// <summary>
        /// Get line by passing its key (name).
        /// </summary>
        private const string _DefaultValue = "UNLOCALIZED_{0}_UNLOCALIZED";
		public string GetValue(string key)
		{
            // A "raw:" prefix skips lookup and both filters, so "raw:Hello" returns "Hello", even
            // before SetLanguage.
            if (key.StartsWith("raw:")) return key.Substring(4);
            var filteredKey = PreLocalizationFilter(key);
            // The unfiltered key is passed on and filtered again inside; with the identity filter
            // a missing "menu.play" yields "UNLOCALIZED_menu.play_UNLOCALIZED".
            return GetValue(key, string.Format(_DefaultValue, filteredKey));
		}

        public string[] GetValues(string[] keys)
        {
            // Each element goes through the single-key GetValue, so the raw: prefix and the
            // default text apply per key and order matches the input.
            var rtn = new string[keys.Length];
            for (var i = 0; i < keys.Length; i++)
            {
                rtn[i] = GetValue(keys[i]);
            }
            return rtn;
        }

        public string GetValueFormatted(string key, params object[] args)
        {
            // A missing key formats the UNLOCALIZED default text instead, which holds no
            // placeholders.
            return string.Format(GetValue(key), args);
        }

        public string GetValueFormattedByName(string key, object replacements)
        {
            return StringExtensions.FormatByName(GetValue(key), replacements);
        }

        public string[] GetValuesFormattedByName(string[] keys, object replacements)
        {
            var rtn = new string[keys.Length];
            for (var i = 0; i < keys.Length; i++)
            {
                // The same replacements object is applied to every key.
                rtn[i] = GetValueFormattedByName(keys[i], replacements);
            }
            return rtn;
        }

        /// <summary>
        /// Get line by key with default string if key not found.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public string GetValue(string key, string defaultValue)
        {
			if (_jsonData == null)
			{
				throw new InvalidOperationException("LocalizationManager not initialized. Call SetLanguage() first.");
			}

            // Lookup uses the filtered key, so a pre-filter can redirect keys.
            key = PreLocalizationFilter(key);

			if (_jsonData.ContainsKey(key))
            {
                // A stored null value returns null without running the post-filter.
                if (_jsonData[key] == null)
                {
                    return null;
                }

                // Values are stored as object, so they are converted to text before the
                // post-filter runs.
                var rtn = _jsonData[key].ToString();
                rtn = PostLocalizationFilter(rtn);
                return rtn;
			}
			else
			{
				// The default is returned as given, with no post-filter applied.
				return defaultValue;
			}
        }

        private bool _useDatabaseSet = false;
        private bool _useDatabase;

        public bool UseDatabase
        {
            get
            {
                // Reading before SetLanguage would otherwise report false for a flag that was
                // never chosen.
                if (!_useDatabaseSet) throw new InvalidOperationException("Trying to access UseDatabase before it is set. Call SetLanguage first.");
                return _useDatabase;
            }
            set
            {
                _useDatabaseSet = true;
                _useDatabase = value;
            }
        }

        /// <summary>
        /// Looks in the Guid dictionary, which exists only after SetLanguage ran with useDatabase
        /// true; otherwise this throws.
        /// </summary>
        public string GetValue(Guid key, string defaultText="UNLOCALIZED_{0}_UNLOCALIZED")
        {
            if (_keysToDisplayText == null) throw new InvalidOperationException("LocalizationManager not initialized. Call SetLanguage() first.");
            
            if (_keysToDisplayText.ContainsKey(key))
            {
                if (_keysToDisplayText[key] == null)
                {
                    return null;
                }

                var rtn = _keysToDisplayText[key];
                rtn = PostLocalizationFilter(rtn);
                return rtn;
            }
            else
            {
                // Only the untouched template gets the Guid inserted, e.g.
                // "UNLOCALIZED_<guid>_UNLOCALIZED"; any other default text is returned
                // unformatted.
                if (defaultText == _DefaultValue) return String.Format(_DefaultValue, key.ToString());
                else return defaultText;
            }
            
        }

        /// <summary>
        /// Only to be called in the editor. Otherwise throws an exception.
        /// </summary>
		public string EditorGetText(string fileName, string desiredKey)
        {
			// Guards on Application.isEditor, so player builds always throw here.
			if (!UnityEngine.Application.isEditor)
			{
				throw new Exception("EditorGetText may only be used in the editor.");
			}

			string path = PathUtil.CombineAssetPaths(new string[] { _PathToLocalizationFolder, _currentLanguage, "JSONTextData", fileName });

            // The cache holds only the most recently read file, keyed by its path (language included).
            if (lastEditorFileName == path)
            {
                // Cache hit: the key is looked up in the already parsed file, and a missing key
                // logs and returns null.
                if (lastEditorFileData.ContainsKey(desiredKey)) return lastEditorFileData[desiredKey];
                else
                {
                    Log.Warning("EditorGetText: Unable to load key '{0}' from file {1}.", desiredKey, path);
                    return null;
                }
            }
            else
            {
                // Resources.Load returns null for a missing asset, and the cast yields null for a
                // non-text one; both end in the warning below.
                var file = Resources.Load(path) as TextAsset;
                if (file == null)
                {
                    Log.Warning("EditorGetText: Unable to load localization file {0}.", path);
                    return null;
                }

                var fileText = file.text;
                // Comments are stripped before parsing, as in the bulk loader.
                fileText = Utility.Utility.StripOutComments(fileText);
                var reader = new JsonReader(fileText);

                lastEditorFileData = reader.Deserialize<Dictionary<string, string>>();
                // Both cache fields are set only after parsing succeeds, so a parse exception
                // leaves the previous cache in place.
                lastEditorFileName = path;

                if (lastEditorFileData.ContainsKey(desiredKey)) return lastEditorFileData[desiredKey];
                else
                {
                    Log.Warning("EditorGetText: Unable to load value for key '{0}' from file {1}.", desiredKey, path);
                    return null;
                }
            }
        }

#region " Localization Loader "

        private static readonly LocalizationManager _instance = new LocalizationManager();

        private string _currentLanguage;
        private Dictionary<string, object> _jsonData;
        private Dictionary<Guid, string> _keysToDisplayText;

        /// <summary>
        /// Loads all localization files in a language folder.
        /// </summary>
        /// <param name="folderPath">Folder path.</param>
        private void Load(string folderPath)
        {
            // Lookups can check IsReady to tell whether a load is in progress.
            IsReady = false;

            var watch = System.Diagnostics.Stopwatch.StartNew();
            // JSON data is always loaded, whatever the database flag.
            LoadJSONData(PathUtil.CombineAssetPaths(new[] { folderPath, "JSONTextData" }));
            watch.Stop();
            UnityEngine.Debug.Log("Loading of JSON localization data took " + StringUtil.PrettyPrint(watch.Elapsed));

            if (UseDatabase)
            {
                watch.Reset();
                watch.Start();
                LoadLocalizedTextData(PathUtil.CombineAssetPaths(new[] { folderPath, "LocalizedTextData" }));
                watch.Stop();
                UnityEngine.Debug.Log("Loading of LocalizedText database took " + StringUtil.PrettyPrint(watch.Elapsed));
            }
            else _keysToDisplayText = null;

            IsReady = true;
        }

        /// <summary>
        /// Reads all json files in the given folder into a dictionary for easy access.
        /// </summary>
        /// <param name="folderPath">Folder path.</param>
        private void LoadJSONData(string folderPath)
        {
            // The dictionary is reused and cleared, so keys from a previous language never
            // survive.
            if (_jsonData == null) _jsonData = new Dictionary<string, object>();
            else _jsonData.Clear();

            // Open up the localization files and read the json code
            var textAssets = Resources.LoadAll(folderPath, typeof(TextAsset));
            // With no files the dictionary stays empty and returns early, yet Load still marks the
            // manager ready, so every key falls back to its default.
            if (textAssets.Length == 0)
            {
                Log.Error("Unable to load any localization TextAsset files at path: {0}", folderPath);

                return;
            }

            foreach (var asset in textAssets)
            {
                var textAsset = asset as TextAsset;
                var fileContents = textAsset.text;
                string fileText = null;

                try
                {
                    fileText = Utility.Utility.StripOutComments(fileContents);
                    var reader = new JsonReader(fileText);

                    var fileData = reader.Deserialize<Dictionary<string, string>>();
                    foreach (var kv in fileData)
                    {
                        string key = kv.Key;
                        string value = kv.Value;
                        Log.Debug("Key:{0}, Value:{1}", key, value);

                        // The first file read wins: if one file maps "ok" to "OK" and a later one
                        // to "Okay", "OK" stays and a warning is logged.
                        if (!_jsonData.ContainsKey(key))
                            _jsonData[key] = value;
                        else
                        {
                            // The cast holds because only strings are ever stored by this loader.
                            if (!string.Equals((string)_jsonData[key], value))
                            {
                                Log.Warning("Duplicate localization keys don't have the same value - Current: ({0},{1}), Existing: ({0},{2})", key, value, _jsonData[key]);
                            }
                        }
                    }
                }
                catch (JsonDeserializationException e)
                {
                    // The position is measured in the text the reader saw, with comments stripped,
                    // so the column is marked approximate.
                    int line;
                    int column;
                    // The position is computed on the stripped text the reader parsed, not on the
                    // raw file.
                    e.GetLineAndColumn(fileText, out line, out column);

                    Log.Error("Error with Json deserialization (line {0}, column ~{1}) of file {2}", line,  column, textAsset.name);
                    // Rethrowing aborts the whole load, so later files are not read and IsReady
                    // stays false.
                    throw e;
                }
                catch (Exception e)
                {
                    // Any other failure is logged by asset name and rethrown, also ending the
                    // load.
                    Log.Warning("Error loading Localization file {0}", textAsset.name);
                    throw e;
                }
            }
        }

        private void LoadLocalizedTextData(string folderPath)
        {
            // Reused and cleared like the JSON dictionary.
            if (_keysToDisplayText == null) _keysToDisplayText = new Dictionary<Guid, string>();
            else _keysToDisplayText.Clear();

            // Open up the localization files and read the json code
            var textAssets = Resources.LoadAll(folderPath, typeof(LocalizationTextList));
            if (textAssets.Length == 0)
            {
                UnityEngine.Debug.LogError("Unable to load any LocalizedTextList files at path: " + folderPath);
                return;
            }

            foreach (var asset in textAssets)
            {
                var locTextList = asset as LocalizationTextList;
                
                // Dictionary.Add throws on a Guid already present in any list, aborting the load.
                for (var i = 0; i < locTextList.Items.Length; i++)
                {
                    _keysToDisplayText.Add(locTextList.Items[i].guid, locTextList.Items[i].GetSourceText());
                }
            }
        }

#endregion

    }
}
