/*
 * Loads every Mission asset under the Missions resources folder into the base inventory's master
 * list and its ID-keyed item table. The static helper returns the same assets for editor use and
 * leaves inventory state untouched.
 */
using LanleVan.Framework.Utility;
using UnityEngine;
using System.Collections.Generic;
namespace LanleVan.OrionTrail.Inventory
{
    /// <summary>
    /// Inventory class for the game's missions.
    /// </summary>
    public class MissionInventory : BaseInventory<Mission>
    {
        private const string RESOURCES_PATH = "Missions";

        protected override void Load()
        {
            _masterList =
                new List<Mission>(Resources.LoadAll<Mission>(RESOURCES_PATH));

            for (int i = 0; i < _masterList.Count; i++)
            {
                // Each mission's ID becomes its lookup key, so items can be requested by ID after
                // loading.
                _items.Add(_masterList[i].ID, _masterList[i]);
            }
        }

        public static Mission[] EditorGetAllMissions()
        {
            return Resources.LoadAll<Mission>(RESOURCES_PATH);
        }
    }
}
