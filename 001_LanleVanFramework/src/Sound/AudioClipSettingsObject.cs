/*
 * Asset holding the list of per-clip settings, with constants that locate it under Resources and
 * helpers to find, add and remove entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleVan.Framework.ScriptableObjectHelper;

namespace LanleVan.Framework.Sound
{

    /// <summary>
    /// The path is the three constants joined as
    /// RESOURCES_PATH/POST_RESOURCES_PATH/SETTINGS_OBJECT_FILENAME plus the .asset extension.
    /// </summary>
    [ScriptableObjectInfo(Path="Assets/Resources/Audio/AudioClipSettings.asset")]
    public class AudioClipSettingsObject : ScriptableObject
    {
        #region Constants
        public const string RESOURCES_PATH = "Assets/Resources";
        public const string POST_RESOURCES_PATH = "Audio";
        public const string SETTINGS_OBJECT_FILENAME = "AudioClipSettings";
        #endregion

        public List<AudioClipSettings> settings = new List<AudioClipSettings>();

        /// <summary>
        /// Gives "Audio/AudioClipSettings", the form Resources.Load expects: relative to the
        /// Resources folder and without an extension.
        /// </summary>
        public static string GetDefaultResourcesPath()
        {
            return string.Format("{0}/{1}", POST_RESOURCES_PATH, SETTINGS_OBJECT_FILENAME);
        }

        public AudioClipSettings Find(string audioClipName)
        {
			foreach( AudioClipSettings setting in settings )
			{
				// Compares lowercased names, so "Hit" finds "hit"; the first match in list order
				// wins, unlike the manager's case-sensitive dictionary.
				if (setting.audioClipName.ToLower() == audioClipName.ToLower())
				{
					return setting;
				}
			}
            return null;
        }

        public void AddClip(AudioClipSettings setting)
        {
            settings.Add(setting);
        }

        public void RemoveClip(AudioClipSettings setting)
        {
            settings.Remove(setting);
        }
    }
}
