namespace LanleVan.Framework.Utility
{
    using UnityEngine;
    using System.Collections.Generic;
    using LanleVan.Framework.Extensions;

    /// <summary>
    /// An overlay for displaying useful debugging information.
    /// </summary>
    public class DebugInfo : MonoBehaviour
    {
        /// <summary>
        /// How often we refresh the groups.
        /// </summary>
        public float updateInterval = 0.2f;

        /// <summary>
        /// Sorted by name so groups draw left to right in alphabetical order.
        /// </summary>
        public readonly SortedDictionary<string, DebugInfoGroup> namesToGroups = new SortedDictionary<string, DebugInfoGroup>();
        private static DebugInfo _instance;
        private GUIStyle _style = new GUIStyle();
        private List<DebugInfoGroup> enabledGroups = new List<DebugInfoGroup>();
        private float _lastUpdateTime;

        /// <summary>
        /// A Singleton Instance of Debug Info
        /// </summary>
        public static DebugInfo Instance
        {
            get
            {
                // Created lazily on first access and kept across scene loads; a second instance
                // added by hand is not tracked.
                if (_instance == null)
                {
                    _instance = new GameObject("_debugInfo").AddComponent<DebugInfo>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        /// <summary>
        /// If a group already exists, it retrieves it, if not, makes a new one.
        /// </summary>
        public DebugInfoGroup GetGroup(string name)
        {
            return this.GetGroup(name, false);
        }

        /// <summary>
        /// Se above, except includes whether or not it's immediately visible.
        /// </summary>
        public DebugInfoGroup GetGroup(string name, bool initiallyEnabled)
        {
            // Names are case-sensitive keys; the enabled flag is used only when the group is first
            // created.
            if (!this.namesToGroups.ContainsKey(name))
            {              
                this.namesToGroups.Add(name, new DebugInfoGroup(name, initiallyEnabled));
            }

            return this.namesToGroups[name];
        }        
                                
        private void Awake()
        {
            _style.padding = new RectOffset(4, 4, 4, 4);
            _style.normal.textColor = Color.white;
            // A 2x2 texture filled with translucent grey forms the label background.
            _style.normal.background = new Texture2D(2, 2, TextureFormat.ARGB32, false );
            _style.normal.background.Fill(new Color(0.3f, 0.3f, 0.3f, 0.5f));
        }

        private void Update()
        {
            // Groups refresh at most once per interval, so text can lag values by up to
            // updateInterval seconds.
            if (Time.time > _lastUpdateTime + this.updateInterval)
            {
                // Rebuilt each refresh so groups toggled off vanish at the next interval, not
                // immediately.
                this.enabledGroups.Clear();                

                // If we're not going to grab this new data, then might as well clear the enabled groups.
                foreach (var group in this.namesToGroups.Values)
                {
                    if (group.enabled)
                    {
                        group.Refresh();
                        this.enabledGroups.Add(group);
                    }
                }

                _lastUpdateTime = Time.time;
            }
        }

        /// <summary>
        /// CALLED FREAQUENTLY: Don't do anything non-drawing here.
        /// </summary>
        private void OnGUI()
        {
            // Draw Debug Info
            if (this.enabledGroups.Count > 0)
            {
                // OnGUI runs several times per frame, so it only draws the cached text.
                GUILayout.BeginHorizontal();

                foreach (var group in this.enabledGroups)
                {
                    GUILayout.Label(group.GUIContent, this._style);
                }

                GUILayout.EndHorizontal();
            }
        }
    }
}
