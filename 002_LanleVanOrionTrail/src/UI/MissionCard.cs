/*
 * Card for one Mission; SetData only forwards the mission and its click callback to the shared
 * BaseCard logic.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LanleVan.OrionTrail.Inventory;
using LanleVan.OrionTrail.Game;

namespace LanleVan.OrionTrail.UI
{ 
    public class MissionCard : BaseCard<Mission>
    {
        public override void SetData(Mission mission, Action<Mission> Callback)
        {
            base.SetData(mission, Callback);
        }
    }


}
