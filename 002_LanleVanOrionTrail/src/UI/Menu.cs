/*
 * Base for UI panels that show and hide by toggling their GameObject, tracked by IsDisplayed. On
 * Awake each menu registers for the GameOver message and hides itself when that message arrives.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LanleVan.Framework;
using LanleVan.Framework.Messenger;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Utility;
using LanleVan.OrionTrail.Inventory;

namespace LanleVan.OrionTrail.UI
{
    public abstract class Menu : MonoBehaviour
    {
        public Action OnHideCallback = null;
        public bool IsDisplayed = false;
        
        public abstract void OnButtonClicked(OTButton button);

        public void Awake()
        {
           Messenger.Accept<string>("GameOver", OnGameOver);
        }

        public virtual void Show()
        {
            if (!IsDisplayed)
            {
                gameObject.SetActive(true);
                IsDisplayed = true;
            }
        }

        /// <summary>
        /// OnHideCallback runs only if the menu was displayed, but the object is deactivated either
        /// way, so repeated Hide calls fire the callback once.
        /// </summary>
        public void Hide()
        {
            if (IsDisplayed)
            {
                if (OnHideCallback != null)
                    OnHideCallback();
            }

            IsDisplayed = false;
            gameObject.SetActive(false);
        }

        public virtual void OnGameOver(string reason)
        {
            Hide();
        }
    }
}
