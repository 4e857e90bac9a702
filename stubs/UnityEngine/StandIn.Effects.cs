// The stand-in's host API for the effects and utilities (tests only; project code never calls
// it): what GL and Gizmos recorded, prefabs kept out of the scene, and assets held in memory
// under a Resources path.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class StandIn
    {
        /// <summary>GL lines and gizmos recorded since the last reset (or since a host cleared it).</summary>
        public static readonly List<Drawing> Drawn = new List<Drawing>();

        static StandIn() { Engine.OnReset += () => { Drawn.Clear(); Resources.InMemory.Clear(); }; }

        /// <summary>
        /// Takes a GameObject out of the scene as a prefab asset is: no messages reach it and no
        /// lookup finds it, while Instantiate copies it (active) into the scene.
        /// </summary>
        public static GameObject MakePrefab(GameObject go)
        {
            Engine.RemoveRoot(go);
            go._activeSelf = true;
            return go;
        }

        /// <summary>Makes Resources.Load find this asset at this path (as a built asset would be).</summary>
        public static void AddResource(string path, Object asset) { Resources.InMemory[path.Trim('/')] = asset; }
    }

    public static partial class Resources
    {
        internal static readonly Dictionary<string, Object> InMemory = new Dictionary<string, Object>(System.StringComparer.OrdinalIgnoreCase);

        static IEnumerable<Object> FindInMemory(string path, System.Type type)
        {
            Object asset;
            if (InMemory.TryGetValue(path, out asset) && type.IsInstanceOfType(asset)) yield return asset;
        }
    }
}
