/*
 * Loads every Officer asset under the Resources folder "Officers" into the inherited master list
 * and indexes each one by its ID; EditorGetAllOfficers reloads that folder without touching either
 * collection.
 */
using System.Collections.Generic;
using LanleVan.OrionTrail.Game;
using UnityEngine;

namespace LanleVan.OrionTrail.Inventory
{
    public class OfficerInventory : BaseInventory<Officer>
    {

        private const string RESOURCES_PATH = "Officers";
        
        protected override void Load() {
            _masterList = new List<Officer>(Resources.LoadAll<Officer>(RESOURCES_PATH));
            for (int i = 0; i < _masterList.Count; i++) {
                _items.Add(_masterList[i].ID, _masterList[i]);
            }
        }
        
        public static Officer[] EditorGetAllOfficers() {
            return Resources.LoadAll<Officer>(RESOURCES_PATH);
        }

    }
}
