/*
 * Pairs a source with its base volume. AdjustVolume scales from that base, so 0.8 at 0.5 gives 0.4
 * and repeated calls do not compound.
 */
using UnityEngine;

namespace LanleVan.Framework.Sound
{
    public class AudioSourceInfo
    {
        public AudioSource audioSource = null;
        public float originalVolume = 0;

        public void AdjustVolume(float volumeAdjustment)
        {
            audioSource.volume = originalVolume * volumeAdjustment;
        }
    }

}
