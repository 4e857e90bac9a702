namespace LanleVan.Framework.Utility
{
    using System.Linq;
    using UnityEngine;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    /// <summary>
    /// Represents a group except how you would find it associated in Debug info.
    /// </summary>
    public class DebugInfoGroup
    {
        /// <summary>
        /// Whether or not to view this group.
        /// </summary>
        public bool enabled = false;

        public string GroupName { get; private set; }

        /// <summary>
        /// Keeps insertion order so values show in the order they were first set.
        /// </summary>
        public OrderedDictionary NamesToValues { get; private set; }

        public GUIContent GUIContent { get; private set; }

        public DebugInfoGroup(string name, bool initallyEnabled)
        {
            this.enabled = initallyEnabled;                        
            this.GroupName = name;
            this.NamesToValues = new OrderedDictionary();
            this.GUIContent = new GUIContent();
        }

        /// <summary>
        /// Refreshes this group, such as rebuilding the visual data.
        /// </summary>
        public void Refresh()
        {
            List<string> pieces = new List<string>();
            pieces.Add(string.Format("<{0}>", this.GroupName));

            foreach (var name in this.NamesToValues.Keys)
            {
                // Values go through string.Format, so null prints as empty.
                pieces.Add(string.Format("{0}: {1}", name, this.NamesToValues[name]));
            }

            this.GUIContent.text = string.Join("\n", pieces.ToArray());
        }
    }
}
