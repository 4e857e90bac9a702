/*
 * ScriptableObject asset holding the effect prefabs that EffectsAssets indexes by name.
 */
using UnityEngine;

namespace LanleVan.Framework.Effects
{
    public class EffectsData : ScriptableObject
    {
        public GameObject[] Effects;

    }
}
