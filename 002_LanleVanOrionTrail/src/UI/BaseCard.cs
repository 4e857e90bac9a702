/*
 * Generic UI card that shows one inventory item's name, description, image and five stat bars, and
 * hands the item back to a callback when pressed. SetData must be called first: it stores the item
 * and callback, resolves the bars from their locators, sets their caps and fills them. Bar values
 * come from virtual contribution methods that default to PlayerManager's current ship and crew, so
 * a subclass can supply other values. A press either calls back at once after playing pressedSFx,
 * or, when PlayDataSfx is set, plays a sound and the selected animation and calls back after the
 * longer of the two.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LanleVan.OrionTrail.Inventory;
using LanleVan.Framework.Sound;
using LanleVan.OrionTrail.Game;
using System;


namespace LanleVan.OrionTrail.UI
{
    public class BaseCard<T> : MonoBehaviour where T : InventoryItem
    {
        #region Object Refs
        /// <summary>
        /// Set by SetData. While it is null, a press only plays sound and animation.
        /// </summary>
        protected Action<T> _callback = null;
        /// <summary>
        /// Chooses the delayed press path in OnBtnPressed.
        /// </summary>
        public bool PlayDataSfx = false;    
        #endregion

        #region StatBar Refs
        private StatBar AttackBar;
        private StatBar DefenseBar;
        private StatBar DiplomacyBar;
        private StatBar LuckBar;
        private StatBar ScienceBar;
        public UILocator AttackLocator;
        public UILocator DefenseLocator;
        public UILocator DiplomacyLocator;
        public UILocator LuckLocator;
        public UILocator ScienceLocator;
        #endregion

        public Button CardBtn;
        public Text Name;
        public Text Description;
        public T _data;

        public AudioClip pressedSFx;  
        public AudioClip dataSfx;       
        public AnimationClip selectedAnimation; 
        public Image Bust;

        public virtual void SetData(T data, Action<T> Callback)
        {
            _data = data;
            _callback = Callback;
            Name.text = data.Name;
            Description.text = data.Description;
            // The item's own pressedSfx, when present, replaces dataSfx, which only the delayed
            // path plays; the card's pressedSFx field is left unchanged.
            if (data.pressedSfx != null)
                dataSfx = data.pressedSfx;
            if (selectedAnimation != null)
                animation.AddClip(selectedAnimation, selectedAnimation.name);
            if (data.Image != null)
                Bust.sprite = data.Image;
            
            // Only AttackLocator is checked. A card without it shows no bars; a card with it uses
            // all five locators.
            if (AttackLocator != null)
            {
                AttackBar = AttackLocator.GetInstance<StatBar>();
                DefenseBar = DefenseLocator.GetInstance<StatBar>();
                LuckBar = LuckLocator.GetInstance<StatBar>();
                DiplomacyBar = DiplomacyLocator.GetInstance<StatBar>();
                ScienceBar = ScienceLocator.GetInstance<StatBar>();

                // Caps are set first, and SetStatsBars then fills and updates the bars.
                AttackBar.CapBarCount = GetCap(StatType.Attack);
                DefenseBar.CapBarCount = GetCap(StatType.Defense);
                DiplomacyBar.CapBarCount = GetCap(StatType.Diplomacy);
                ScienceBar.CapBarCount = GetCap(StatType.Science);
                LuckBar.CapBarCount = GetCap(StatType.Luck);
                
                SetStatsBars();
            }
            
        }

        /// <summary>
        /// Needs the bars resolved by SetData. It reads the contributions again on every call, so
        /// calling it later shows the current values.
        /// </summary>
        public void SetStatsBars()
        {
            AttackBar.ShipBarCount = GetShipContribution(StatType.Attack);
            AttackBar.CrewBarCount = GetCrewContribution(StatType.Attack);

            DefenseBar.ShipBarCount = GetShipContribution(StatType.Defense);
            DefenseBar.CrewBarCount = GetCrewContribution(StatType.Defense);

            DiplomacyBar.ShipBarCount = GetShipContribution(StatType.Diplomacy);
            DiplomacyBar.CrewBarCount = GetCrewContribution(StatType.Diplomacy);

            LuckBar.ShipBarCount = GetShipContribution(StatType.Luck);
            LuckBar.CrewBarCount = GetCrewContribution(StatType.Luck);

            ScienceBar.ShipBarCount = GetShipContribution(StatType.Science);
            ScienceBar.CrewBarCount = GetCrewContribution(StatType.Science);
            
            AttackBar.UpdateBar();
            DefenseBar.UpdateBar();
            DiplomacyBar.UpdateBar();
            LuckBar.UpdateBar();
            ScienceBar.UpdateBar();
        }

        /// <summary>
        /// Virtual so that a subclass can report values other than the player's current ship and
        /// crew.
        /// </summary>
        protected virtual int GetShipContribution(StatType type)
        {
            return PlayerManager.Instance.GetShipContribution(type);
        }

        protected virtual int GetCrewContribution(StatType type)
        {
            return PlayerManager.Instance.GetCrewContribution(type);
        }

        /// <summary>
        /// Reads PlayerManager's static caps; StatType.None and any other type give 0.
        /// </summary>
        protected virtual int GetCap(StatType type) {
            int cap = 0;
            switch(type) {
	            case StatType.Attack:
                    cap = PlayerManager.AttackCap;
                    break;
                case StatType.Defense:
                    cap = PlayerManager.DefenseCap;
                    break;
                case StatType.Diplomacy:
                    cap = PlayerManager.DiplomacyCap;
                    break;
                case StatType.Luck:
                    cap = PlayerManager.LuckCap;
                    break;
                case StatType.Science:
                    cap = PlayerManager.ScienceCap;
                    break;
                default:
                    break;
                
            }
            return cap;
        }

        public virtual void OnBtnPressed()
        {
            if(PlayDataSfx)
            {
                // The callback fires only after the coroutine's wait, and Unity stops coroutines
                // on an inactive GameObject, so the card must stay active until then.
                StartCoroutine(PlayDataSfxAndWait());
            }
            else
            {
                if(pressedSFx != null)
                    SoundManager.Play2DClip(pressedSFx);
                if(_callback != null)
                    _callback(_data);
            }
        }

        public IEnumerator PlayPressedAnimation()
        {
            yield break;
        }

        /// <summary>
        /// Waits for the longer of the clip and the animation: a 1.2 s clip and a 0.8 s animation
        /// give a 1.2 s wait. With neither, the wait time stays 0.
        /// </summary>
        public IEnumerator PlayDataSfxAndWait()
        {
            Debug.Log ("play sfx");
            float time = 0;
            if(dataSfx != null)
            {
                SoundManager.Play2DClip(dataSfx);
                time = dataSfx.length;
            }

            if(selectedAnimation != null)
            {
                Debug.Log ("play anim");
                animation.Play(selectedAnimation.name);
                time = Mathf.Max(time, selectedAnimation.length);
            }
            yield return new WaitForSeconds(time);

            if(_callback != null)
                _callback(_data);
        }
    }
}
