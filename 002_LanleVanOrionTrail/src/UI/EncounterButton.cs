/*
 * Shows on an encounter option button which resource is gained or lost and which stat the option
 * tests, by switching child icon objects on and off. ParseAndSetImages splits a text such as "+2
 * Fuel;-1 Crew" at ';', turns each part into an icon kind and a plus or minus, and passes them on.
 * SetBenefitImages first clears every icon through ResetImages, so each call starts from a blank
 * button. With one part the benefit group sits at the solo x position; with two it moves to the
 * twin position to leave room for the trade-off group.
 */
using UnityEngine;
using LanleVan.OrionTrail.Inventory;
using System;

namespace LanleVan.OrionTrail.UI
{
    public class EncounterButton : MonoBehaviour
    {
        public RectTransform BenefitIndicator;
        public RectTransform TradeOffIndicator;

        /// <summary>
        /// Anchored x positions for BenefitIndicator: the solo value when only a benefit is shown,
        /// the twin value when a trade-off icon shares the button.
        /// </summary>
        private float _soloXPos = -27.4f;
        private float _twinXPos = -52.6f;

        public GameObject Benefit_Crew;
        public GameObject Benefit_Food;
        public GameObject Benefit_Fuel;
        public GameObject Benefit_Hull;
        public GameObject Benefit_Mystery;
        public GameObject Benefit_Plus;
        public GameObject Benefit_Minus;

        public GameObject Tradeoff_Crew;
        public GameObject Tradeoff_Food;
        public GameObject Tradeoff_Fuel;
        public GameObject Tradeoff_Hull;
        public GameObject Tradeoff_Mystery;
        public GameObject Tradeoff_Plus;
        public GameObject Tradeoff_Minus;

        public enum OutcomeImageTypes
        {
            Crew,
            Food,
            Fuel,
            Hull,
            Mystery
        }

        public enum TransactionTypes
        {
            Plus,
            Minus
        }

        public GameObject Attack;
        public GameObject Defense;
        public GameObject Science;
        public GameObject Diplomacy;
        public GameObject Luck;

        private void ResetImages()
        {
            Benefit_Crew.SetActive(false);
            Benefit_Food.SetActive(false);
            Benefit_Fuel.SetActive(false);
            Benefit_Hull.SetActive(false);
            Benefit_Mystery.SetActive(false);
            Benefit_Plus.SetActive(false);
            Benefit_Minus.SetActive(false);

            Tradeoff_Crew.SetActive(false);
            Tradeoff_Food.SetActive(false);
            Tradeoff_Fuel.SetActive(false);
            Tradeoff_Hull.SetActive(false);
            Tradeoff_Mystery.SetActive(false);
            Tradeoff_Plus.SetActive(false);
            Tradeoff_Minus.SetActive(false);

            Attack.SetActive(false);
            Defense.SetActive(false);
            Science.SetActive(false);
            Diplomacy.SetActive(false);
            Luck.SetActive(false);
        }

        /// <summary>
        /// The stat icon is switched on only after the outcome icons are set, because setting them
        /// runs ResetImages, which also turns off the five stat icons. str must not be null, since
        /// Split is called on it. A stat other than the five listed leaves no stat icon on.
        /// </summary>
        public void ParseAndSetImages(string str, StatType attribute)
        {
            string[] results = str.Split(';');

            Debug.Log(str);
            // Only the first two parts are used. The text "a;" yields an empty second part, which
            // reads as a Mystery minus trade-off.
            if (results.Length > 1)
            {
                Debug.Log("showing two results for icons");
               
                SetBenefitAndTradeoffImages(GetImageTypeFromString(results[0]),
                                            GetTransactionTypeFromString(results[0]),
                                            GetImageTypeFromString(results[1]),
                                            GetTransactionTypeFromString(results[1]));
            }
            else
            {
                SetBenefitImages(GetImageTypeFromString(str), GetTransactionTypeFromString(str), _soloXPos);  
            }

            if (attribute == StatType.Attack)
                Attack.SetActive(true);
            else if (attribute == StatType.Defense)
                Defense.SetActive(true);
            else if (attribute == StatType.Diplomacy)
                Diplomacy.SetActive(true);
            else if (attribute == StatType.Science)
                Science.SetActive(true);
            else if (attribute == StatType.Luck)
                Luck.SetActive(true);
        }

        /// <summary>
        /// Clears all icons, moves the benefit indicator to xPos while keeping its y, then turns on
        /// one sign icon and one resource icon. An unknown kind falls through to Mystery.
        /// </summary>
        private void SetBenefitImages(OutcomeImageTypes image, TransactionTypes transaction, float xPos)
        {
            ResetImages();

            Vector2 newPos = new Vector2(xPos, BenefitIndicator.anchoredPosition.y);
            BenefitIndicator.anchoredPosition = newPos;

            if (transaction == TransactionTypes.Plus)
                Benefit_Plus.SetActive(true);
            else
                Benefit_Minus.SetActive(true);
            if (image == OutcomeImageTypes.Crew)
                Benefit_Crew.SetActive(true);
            else if (image == OutcomeImageTypes.Food)
                Benefit_Food.SetActive(true);
            else if (image == OutcomeImageTypes.Fuel)
                Benefit_Fuel.SetActive(true);
            else if (image == OutcomeImageTypes.Hull)
                Benefit_Hull.SetActive(true);
            else
                Benefit_Mystery.SetActive(true);
        }

        private void SetBenefitAndTradeoffImages(OutcomeImageTypes benefitImage,
                                                 TransactionTypes benefitTrans,
                                                 OutcomeImageTypes tradeImage,
                                                 TransactionTypes tradeTrans)
        {
            // This call must come first: it also clears the trade-off icons, so those are set only
            // after it.
            SetBenefitImages(benefitImage, benefitTrans, _twinXPos);

            if (tradeTrans == TransactionTypes.Plus)
                Tradeoff_Plus.SetActive(true);
            else
                Tradeoff_Minus.SetActive(true);

            if (tradeImage == OutcomeImageTypes.Crew)
                Tradeoff_Crew.SetActive(true);
            else if (tradeImage == OutcomeImageTypes.Food)
                Tradeoff_Food.SetActive(true);
            else if (tradeImage == OutcomeImageTypes.Fuel)
                Tradeoff_Fuel.SetActive(true);
            else if (tradeImage == OutcomeImageTypes.Hull)
                Tradeoff_Hull.SetActive(true);
            else
                Tradeoff_Mystery.SetActive(true);
        }


        /// <summary>
        /// The checks run in a fixed order, so a text naming both "Crew" and "Food" counts as Crew.
        /// Matching is case-sensitive, and a text with none of the four words gives Mystery.
        /// </summary>
        private OutcomeImageTypes GetImageTypeFromString(string str)
        {
            if (str.Contains("Crew"))
                return OutcomeImageTypes.Crew;
            else if (str.Contains("Food"))
                return OutcomeImageTypes.Food;
            else if (str.Contains("Fuel"))
                return OutcomeImageTypes.Fuel;
            else if (str.Contains("Hull"))
                return OutcomeImageTypes.Hull;
            else
                return OutcomeImageTypes.Mystery;
        }

        /// <summary>
        /// Any '+' anywhere in the text gives Plus; everything else, including an empty string,
        /// gives Minus. For "+2 Fuel" the result is Plus, for "-1 Crew" Minus.
        /// </summary>
        private TransactionTypes GetTransactionTypeFromString(string str)
        {
            if (str.Contains("+"))
                return TransactionTypes.Plus;
            else
                return TransactionTypes.Minus;
        }

    }
}
