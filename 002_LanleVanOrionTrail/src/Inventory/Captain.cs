/*
 * An Officer whose starting stat cap and stat cap are both fixed at 3.
 */
using LanleVan.OrionTrail.Game;
using UnityEngine;

namespace LanleVan.OrionTrail.Inventory {
    public class Captain : Officer {

        public override int StartingStatCap {
            get { return 3; }
        }

        public override int StatCap {
            get { return 3; }
        }
    }
}
