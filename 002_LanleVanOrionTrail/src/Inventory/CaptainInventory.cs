/*
 * Load fills the inherited list and ID dictionary from every Captain asset under the Resources
 * folder Captains, and Dictionary.Add throws if two assets share an ID. The static method returns
 * a fresh array and touches no inventory.
 */
using UnityEngine;
using System.Collections.Generic;
using LanleVan.Framework.Utility;

namespace LanleVan.OrionTrail.Inventory
{
    public class CaptainInventory : BaseInventory<Captain>
    {
        private const string RESOURCES_PATH = "Captains";

        protected override void Load()
        {
            _masterList = new List<Captain>(Resources.LoadAll<Captain>(RESOURCES_PATH));
            for (int i = 0; i < _masterList.Count; ++i)
            {
                _items.Add(_masterList[i].ID, _masterList[i]);
            }
        }

        public static Captain[] EditorGetAllCaptains()
        {
            return Resources.LoadAll<Captain>(RESOURCES_PATH);
        }
    }
}
