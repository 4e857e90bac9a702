/*
 * Singleton registry mapping clip names to their settings. Initialize loads the default settings
 * asset from Resources into a dictionary before marking the manager ready. Entries can then be
 * added, removed or replaced by loading further assets. Lookups fall back to full volume or null
 * for unknown names.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleVan.Framework.Managers;

namespace LanleVan.Framework.Sound
{
    public class AudioClipSettingsManager : BaseSingletonManager<AudioClipSettingsManager>
    {

        private Dictionary<string, AudioClipSettings> audioLevelTable = new Dictionary<string, AudioClipSettings>();

        /// <summary>
        /// The load happens before IsReady is set, so anything waiting on readiness sees the
        /// default table already filled.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();


            LoadAudioLevelObject();

            IsReady = true;
        }

        //The overloaded functions allow us to both overwrite and override
        public void LoadAudioLevelObject(string filename = null, bool bTruncateCurrentData = true)
        {
            // Null selects the default asset, whose path is relative to a Resources folder and has
            // no extension.
            if (filename == null)
                filename = AudioClipSettingsObject.GetDefaultResourcesPath();

            // A missing asset returns early and leaves the table untouched, even when truncation
            // was requested.
            AudioClipSettingsObject asset = (AudioClipSettingsObject)Resources.Load(filename, typeof(AudioClipSettingsObject));

            //Make sure it's not null before we proceed
            if (!asset)
                return;

            //Erase
            if (bTruncateCurrentData)
                audioLevelTable.Clear();

            //Add
            foreach (AudioClipSettings setting in asset.settings)
            {
                // Dictionary.Add throws on a repeated name, whether it is duplicated inside the
                // asset or already present when truncation is off; keys compare case-sensitively.
                audioLevelTable.Add(setting.audioClipName, setting);
            }
        }

        public void Clear()
        {
            audioLevelTable.Clear();
        }

        public void Add(string strKey, AudioClipSettings settings)
        {
            audioLevelTable.Add(strKey, settings);
        }

        public void Remove(string strKey)
        {
            if (!audioLevelTable.ContainsKey(strKey))
            {
                Debug.Log("Warning: Trying to remove an entry that doesn't exist from the audio level manager " + strKey);
                return;
            }

            audioLevelTable.Remove(strKey);
        }

        /// <summary>
        /// Unknown names give 1.0, so unconfigured clips play at full volume.
        /// </summary>
        public float GetSoundVolume(string audioClipName)
        {
            if (!audioLevelTable.ContainsKey(audioClipName))
            {
                return 1.0f;
            }

            return audioLevelTable[audioClipName].volume;
        }

        public AudioClipSettings GetAudioClipSettings(string audioClipName)
        {
            if (!audioLevelTable.ContainsKey(audioClipName))
            {
                return null;
            }

            return audioLevelTable[audioClipName];
        }
    }
}
