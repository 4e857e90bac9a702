/*
 * Groups the sources of one audio type. Setting Volume rescales each source from its
 * originalVolume, while a source added afterward keeps its own volume until Volume is next set.
 */
using System.Collections.Generic;

namespace LanleVan.Framework.Sound
{
    public class AudioTypeCollection
    {
        public List<AudioSourceInfo> audioSourceInfos = new List<AudioSourceInfo>();
        public AudioTypes audioType = AudioTypes.NONE;
        private float _volume;

        public float Volume {
            get 
            {
                return _volume;
            }
            set
            {
                _volume = value;
                foreach (AudioSourceInfo audioSourceInfo in audioSourceInfos)
                {
                    audioSourceInfo.AdjustVolume(_volume);
                }
            }
        }

        /// <summary>
        /// Stopping leaves the stored Volume and the list of sources unchanged.
        /// </summary>
        public void Stop()
        {
            foreach (AudioSourceInfo audioSourceInfo in audioSourceInfos)
            {
                audioSourceInfo.audioSource.Stop();
            }
        }
    }
}
