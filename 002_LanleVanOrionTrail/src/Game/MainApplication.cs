using System.Collections;
using System.Collections.Generic;
using LanleVan.Framework.Sound;
using LanleVan.Framework.Managers;
using LanleVan.OrionTrail.Inventory;
using UnityEngine;
using UnityEngine.UI;

namespace LanleVan.OrionTrail.Game
{
    /// <summary>
    /// Starts the game managers, then asks the game state machine to show the title screen once
    /// they report ready.
    /// </summary>
    public class MainApplication : MonoBehaviour
    {
        private bool _isReady = false;
        
        public void Awake()
        {
            // Do our initialization stuff in a coroutine 
            // (it isn't needed everywhere, but it is a neat trick for things that need to call Co-routines themselves)
            StartCoroutine(InitializateManagers());
        }
        
        /// <summary>
        /// This method is now called only in a coroutine to load the system management reserving the function for    
        /// only this bootstraping.
        /// </summary>
        public IEnumerator InitializateManagers()
        {
            // Creates a new empty object to house all the game manager and give our managers a place
            // to hang out (and update and such).    
            GameObject managers = new GameObject("_managers");
        
        
            // Now we tell the Global manager to register all our game-level systems.
            // This will attach the manager to the created manager object as a component
            // and initialize it and add the reference to Global Manager's Instance
            // to be referenced globally.
            // 
            // They will then properly show up under the Global Mananger's component inspector
            // in the editor. Use this to register anonther Manager that is a MonoBehaviour.
            GlobalManager.Register<SoundManager>(managers);
            GlobalManager.Register<AudioClipSettingsManager>(managers);
            GlobalManager.Register<GameManager>(managers);
            GlobalManager.Register<UIManager>(managers);
            GlobalManager.Register<PlayerManager>(managers);
            GlobalManager.Register<InventoryManager>(managers);
            GlobalManager.Register<MissionManager>(managers);

            // Wait for all manager to report they are done.
            ManagerStatus _status = GlobalManager.CheckStatus();
            // Checks again once per frame until no manager is still initializing.
            while (_status == ManagerStatus.NotReady)
            {
                yield return null;
                _status = GlobalManager.CheckStatus();
            }

            // Do any further bootstrapping here
            if (_status == ManagerStatus.Failure)
            {
                // The ready flag stays false here, so the title screen is never requested.
                Debug.LogError("Manager was not able to initialize");
            }
            else
                _isReady = true;
        }

        public void Start()
        {
            // Start and the initialization run as separate coroutines, so this waits on the ready
            // flag rather than on the managers directly.
            StartCoroutine(ShowTitleScreen());
        }

        public IEnumerator ShowTitleScreen()
        {
            while (!_isReady)
                yield return null;

            // Get our done. Show the title screen!
            GameManager.Instance.FSM.Request(GameManager.GameState.ShowingTitleScreen);
        }
    }
}
