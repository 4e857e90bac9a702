/*
 * Serializable per-clip playback parameters, identified by clip name, that are stored in a
 * settings asset and looked up by that name.
 */
using System;
using UnityEngine;

namespace LanleVan.Framework.Sound
{
    [Serializable]
    public class AudioClipSettings
    {
        public string audioClipName;
        public bool loop = false;
        public int maxSimultaneous = 0;
        public bool follow = false;

        /// <summary>
        /// Range only bounds the inspector sliders; code can still assign values outside these
        /// limits.
        /// </summary>
        [Range(0, 255)]
        public int priority = 128;

        [Range(0f, 1f)]
        public float volume = 1f;

        [Range(-3f, 3f)]
        public float pitch = 1f;

        [Range(0f, 5f)]
        public float dopplerLevel = 0f;

        public AudioRolloffMode rolloffMode = AudioRolloffMode.Linear;
        public float minDistance = 0.1f;

        [Range(0f, 1f)]
        public float panLevel = 1f;
        [Range(0f, 360f)]
        public float spread = 0f;
        public float maxDistance = 100f;

        public AudioClipSettings()
        {

        }

        /// <summary>
        /// Sets only the name and volume; every other field keeps its default above.
        /// </summary>
        public AudioClipSettings(string name, float vol)
        {
            audioClipName = name;
            volume = vol;
        }

    };
}
