/*
 * Load fills the inherited list and ID dictionary from every Ship asset under the Resources folder
 * Ships, and Dictionary.Add throws if two assets share an ID. The static method returns a fresh
 * array and touches no inventory.
 */
using UnityEngine;
using System.Collections.Generic;
using LanleVan.Framework.Utility;

namespace LanleVan.OrionTrail.Inventory
{
    public class ShipInventory : BaseInventory<Ship>
    {
        private const string RESOURCES_PATH = "Ships";

        protected override void Load()
        {
            _masterList = new List<Ship>(Resources.LoadAll<Ship>(RESOURCES_PATH));
            for (int i = 0; i < _masterList.Count; ++i)
            {
                _items.Add(_masterList[i].ID, _masterList[i]);
            }
        }

        public static Ship[] EditorGetAllShips()
        {
            return Resources.LoadAll<Ship>(RESOURCES_PATH);
        }
    }
}
