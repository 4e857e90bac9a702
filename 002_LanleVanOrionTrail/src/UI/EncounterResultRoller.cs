/*
 * Handles an animation event: when it fires, it shows the die roll on the EncounterResultUI found
 * on this object's grandparent.
 */
using UnityEngine;

namespace LanleVan.OrionTrail.UI
{
    internal class EncounterResultRoller : MonoBehaviour
    {
        private EncounterResultUI EncResult;

        private void Awake()
        {
            EncResult = transform.parent.parent.gameObject.GetComponent<EncounterResultUI>();
        }

        public void EndOfAnimationEvent()
        {
            Debug.Log("End of animation triggered.");
            EncResult.SetDieRollVisible(true);
        }
    }
}
