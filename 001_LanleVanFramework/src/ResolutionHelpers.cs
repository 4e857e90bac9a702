/*
 * Serializable width/height holders that convert to Unity's Resolution struct, plus a pairing of
 * such a size with a string suffix.
 */
using System;
using UnityEngine;

namespace LanleVan.Framework
{
    [Serializable]
    public class ResolutionWrapper 
    {
        public int width;
        public int height;

        Resolution resolution = default(Resolution);

        public ResolutionWrapper(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Writes the current width and height into the cached struct and returns it by value, so
        /// changing the returned copy never changes this wrapper; other Resolution fields keep
        /// their defaults.
        /// </summary>
        public Resolution ScreenResolution {
            get {
                resolution.height = this.height;
                resolution.width = this.width;
                return resolution;
            }
            private set {}
        }
    }

    [Serializable]
    public class ResolutionSuffixPair
    {
        public ResolutionWrapper resolution;
        public string suffix;

        public ResolutionSuffixPair()
        {
        }
    }
}
