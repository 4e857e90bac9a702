/*
 * Enums for audio categories, with NONE first, and for where a sound event plays.
 */
using UnityEngine;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Extensions;

namespace LanleVan.Framework.Sound
{
    public enum AudioTypes
    {
        NONE,
        Music,
        Effect,
        Ambient
    }

    public enum SoundEventPlayStyle
    {
        PlayOnLocalSource,
        PlayOnSoundManager
    }
}
