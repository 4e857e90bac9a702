using UnityEngine;

using LanleVan.Framework.Utility;

namespace LanleVan.Framework.State {
    public class FSMDebugInfo : MonoBehaviour {
        public string lastState = "<none>";
        public string state = "<none>";
        public string typeName = "<none>";
        /// <summary>
        /// Keeps the 20 most recent state names for inspection.
        /// </summary>
        public LRUList<string> history = new LRUList<string>(20);

        public FSMDebugInfo() { }
    }
}
