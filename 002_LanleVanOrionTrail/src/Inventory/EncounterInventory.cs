/*
 * Loads every Encounter asset under the Resources folder "Encounters" into the inherited master
 * list and indexes each one by its ID; EditorGetAllEncounters reloads that folder without touching
 * either collection.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanleVan.OrionTrail.Inventory {
    public class EncounterInventory : BaseInventory<Encounter> {

        private const string RESOURCES_PATH = "Encounters";
        
        protected override void Load() {
            _masterList = new List<Encounter>(Resources.LoadAll<Encounter>(RESOURCES_PATH));
            for (int i = 0; i < _masterList.Count; i++) {
                _items.Add(_masterList[i].ID, _masterList[i]);
            }
        }
        
        public static Encounter[] EditorGetAllEncounters() {
            return Resources.LoadAll<Encounter>(RESOURCES_PATH);
        }
        
    }
    
    
}
