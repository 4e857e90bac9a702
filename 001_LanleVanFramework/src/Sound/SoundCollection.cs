/*
 * Asset holding a list of clips that are handed out either at random or in turn.
 */
using System;
using UnityEngine;
using LanleVan.Framework.ScriptableObjectHelper;

namespace LanleVan.Framework.Sound {
    [ScriptableObjectInfo(Path = "Art/Audio/SoundCollection.asset")]
    public class SoundCollection : ScriptableObject {
        public AudioClip[] Sounds;
        public bool Random;

        [NonSerialized]
        protected int lastIndex = 0;

        public AudioClip GetNextSound() {
            if (Sounds.Length == 0)
                return null;

            // Random.Range with integer arguments excludes the upper bound, so any index from 0 to
            // Length-1 can be picked.
            if (Random) {
                return Sounds[UnityEngine.Random.Range(0, Sounds.Length)];
            }
            else {
                // lastIndex starts at 0 and advances before use, so with three clips the order is
                // 1, 2, 0. Being NonSerialized, it is not saved with the asset.
                lastIndex = (lastIndex + 1) % Sounds.Length;
                return Sounds[lastIndex];
            }
        }
    }
}
