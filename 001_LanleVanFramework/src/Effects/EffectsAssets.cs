/*
 * Loads the EffectsData asset from Resources when the component wakes and indexes its effect
 * prefabs by GameObject name. GetEffect then returns a prefab by name, or null with a logged
 * warning.
 */
using UnityEngine;
using System.Collections.Generic;
using LanleVan.Framework.Extensions;

namespace LanleVan.Framework.Effects
{
    public class EffectsAssets : MonoBehaviour
    {
        private static Log.Notify Log = LanleVan.Framework.Log.Notify.GetInstance(typeof(EffectsAssets));
        private const string EFFECTS_DATA_PATH = "Effects/EffectsData";
        private EffectsData effectsData;
        private Dictionary<string, GameObject> _effectPrefabs = new Dictionary<string, GameObject>();

        public void Awake()
        {
            this.LoadAssets();
        }

        private void LoadAssets()
        {
            this.effectsData = Resources.Load(EFFECTS_DATA_PATH, typeof(EffectsData)) as EffectsData;
            if (this.effectsData != null)
            {
                foreach (var effect in this.effectsData.Effects)
                {
                    // Keyed by prefab name; a later entry with a duplicate name replaces the
                    // earlier one.
                    this._effectPrefabs[effect.name] = effect;
                }
            }
            else
            {
                // With no asset the dictionary stays empty, so every later GetEffect call warns
                // and returns null.
                Log.Warning("Couldn't find effects scriptable object at resources path:"+EFFECTS_DATA_PATH);
            }
        }

        public GameObject GetEffect(string filename)
        {
            if (this._effectPrefabs.ContainsKey(filename))
            {
                return this._effectPrefabs[filename];
            }
            else
            {
                Log.Warning("Couldn't find effects prefab:" + filename);
                return null;
            }
        }
    }
}
