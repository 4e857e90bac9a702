using UnityEngine;
using System;
using LanleVan.Framework.Utility;
namespace LanleVan.OrionTrail.Inventory
{

    /// <summary>
    /// Base data asset; equality and hashing use only ID, so two assets with the same ID count as
    /// equal.
    /// </summary>
    public class InventoryItem : ScriptableObject
    {
        /// <summary>
        /// A unique numeric ID that can be used to request this object.
        /// </summary>
        public SerializableLong ID;

        /// <summary>
        /// The items name.
        /// </summary>
        public string Name;

        /// <summary>
        /// The items description.
        /// </summary>
        public string Description;

        public Sprite Image;

        public AudioClip pressedSfx;

        public override bool Equals(System.Object obj)
        {
            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            // If parameter cannot be cast to InventoryItem return false.
            InventoryItem item = obj as InventoryItem;


            // Cast to object so the check is a plain reference test that ignores
            // UnityEngine.Object's overloaded null comparison.
            if ((object)item == null)
            {
                return false;
            }

            // Return true if the fields match:
            return (ID == item.ID);
        }

        public bool Equals(InventoryItem item)
        {
            // If parameter is null return false:
            if (item == null)
            {
                return false;
            }

            // Return true if the fields match:
            return (ID == item.ID);
        }

        /// <summary>
        /// Matches Equals so items work as dictionary keys by ID.
        /// </summary>
        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        /// <summary>
        /// Returns the item name.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}_{1}", Name, ID.ToString());
        }
    }
}
