/*
 * Plays the loss animations for fuel, food or crew by switching on this object and the matching
 * group, then playing legacy Animation clips whose names join a resource prefix with
 * AnimationName. Crew loss reuses the food group and its clip, swapping which of the two icons is
 * visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanleVan.OrionTrail.UI
{
    public class ResourceComsuptionUI : MonoBehaviour
    {
        public GameObject FuelComsuptionParent;
        public GameObject FoodComsuptionParent;


        public GameObject FoodIcon;
        public GameObject CrewIcon;

        public string AnimationName;
  

        public void Awake()
        {
            // Both animation groups start hidden; each is turned on when its animation plays.
            FuelComsuptionParent.gameObject.SetActive(false);
            FoodComsuptionParent.gameObject.SetActive(false);
        }

        public void PlayLoseFuelAnimation()
        {
            // This object and the group are switched on first, so the clip plays even if they were
            // hidden.
            this.gameObject.SetActive(true);
            FuelComsuptionParent.SetActive(true);

            // With AnimationName "Loss" this plays the clip "FuelLoss"; that clip must exist on
            // the group's Animation component.
            FuelComsuptionParent.animation.Play("Fuel" + AnimationName);
           
        }

        public void PlayLoseFoodAnimation()
        {
            this.gameObject.SetActive(true);
            FoodComsuptionParent.SetActive(true);
            FoodIcon.gameObject.SetActive(true);
            CrewIcon.gameObject.SetActive(false);

            FoodComsuptionParent.animation.Play("Food" + AnimationName);
            FoodIcon.animation.Play("Food" + AnimationName + "Icon");
        }

        public void PlayLoseCrewAnimation()
        {
            this.gameObject.SetActive(true);
            FoodComsuptionParent.SetActive(true);
            FoodIcon.gameObject.SetActive(false);
            CrewIcon.gameObject.SetActive(true);

            FoodComsuptionParent.animation.Play("Food" + AnimationName);
            
        }

    }
}
