/*
 * Creates the five game inventories when the singleton initializes and then flags it as ready.
 * Reload refreshes each inventory in a fixed order. Reload only works after Initialize, because
 * the properties stay null until then.
 */
using LanleVan.Framework.Managers;

namespace LanleVan.OrionTrail.Inventory
{
    public class InventoryManager : BaseSingletonManager<InventoryManager>
    {
        public MissionInventory Missions { get; private set; }
        public CaptainInventory Captains { get; private set; }
        public OfficerInventory Officers { get; private set; }
        public EncounterInventory Encounters { get; private set; }
        public ShipInventory Ships { get; private set; }

        public override void Initialize()
        {
            base.Initialize();

            Missions = new MissionInventory();
            Captains = new CaptainInventory();
            Officers = new OfficerInventory();
            Encounters = new EncounterInventory();
            Ships = new ShipInventory();

            // IsReady is set only after all five inventories exist, so anything that checks it
            // sees them all populated.
            IsReady = true;
        }

        public void Reload()
        {
            Missions.Reload();
            Captains.Reload();
            Officers.Reload();
            Encounters.Reload();
            Ships.Reload();
        }
    }
}
