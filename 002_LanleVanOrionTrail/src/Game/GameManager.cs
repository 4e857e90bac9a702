/*
 * Drives the game's flow as a finite state machine whose states are the nested classes below, each
 * Enter calling into UIManager and MissionManager to show the right panels and start that phase's
 * work. Initialize builds the machine, requests the first state, adds a time manipulator component
 * and listens for GameOver messages. State changes are made with FSM.Request, from here and from
 * other code, along the transitions opened in InitFSM. All states log through one shared static
 * logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using LanleVan.Framework;
using LanleVan.Framework.OnGUI;
using LanleVan.Framework.Log;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Messenger;
using LanleVan.Framework.State;
using LanleVan.Framework.Utility;

using LanleVan.OrionTrail.Game;
using LanleVan.OrionTrail.Inventory;
using LanleVan.OrionTrail.Sound;
using LanleVan.OrionTrail.UI;

namespace LanleVan.OrionTrail.Game
{
	public class GameManager : BaseSingletonManager<GameManager> 
	{
		public enum GameState
		{
			Off,
			Initialization,
			ShowingTitleScreen,
			PickingMission,
			PickingCaptain,
			PickingShip,
			PickingOfficers,
			Traveling,
			Encounter,
			AwayMission,
			MissionEnd,
			GreenlightReminder
		}

		#region Properties
		/// <summary>
		/// Static, so the nested state classes can log through it without holding a reference to
		/// the manager.
		/// </summary>
		private static Notify Log = Notify.GetInstance(typeof(GameManager));
		
		public FiniteStateMachine<GameManager, GameState> FSM { get { return _fsm; } }
		public LanleVan.Framework.Utility.TimeManipulator TimeManipulator { get; private set; }
		
		/// <summary>
		/// Set true by OnGameOver together with GameOverReason; no code in this class resets either
		/// of them.
		/// </summary>
		public bool GameOver = false;
		
		public LanleVan.OrionTrail.Sound.OrionTrailMusic GameMusic { get; private set; }
		public string GameOverReason;
		
		private bool initializedOnGUI = false;
		private FiniteStateMachine<GameManager, GameState> _fsm;
		
		public override void Initialize ()
		{
			base.Initialize ();
			
			// The machine must exist before the request on the next line, and InitFSM also opens
			// the Off to Initialization transition that request needs.
			InitFSM();
			FSM.Request(GameState.Initialization);
			
			// The component is added to this same GameObject; SetTimeScale and SlowTime use it, so
			// they need Initialize to have run first.
			InitTimeManipulator();
			
			IsReady = true;

			// Takes the first active OrionTrailMusic in the scene; the property stays null if
			// there is none.
			this.GameMusic = GameObject.FindObjectOfType<OrionTrailMusic>();
			
			// Registers OnGameOver for GameOver messages that carry a string reason.
			Messenger.Accept<string>("GameOver", this.OnGameOver);
		}
		
		private void InitTimeManipulator()
		{
			TimeManipulator = gameObject.AddComponent<LanleVan.Framework.Utility.TimeManipulator>();
		}
		
		private void InitFSM()
		{
			// Maps each GameState value to the nested class that implements it; GenerateFSM gets
			// the manager as owner and starts the machine in Off.
			Dictionary<GameState, Type> states = new Dictionary<GameState, Type>();
			
			states.Add(GameState.Off, typeof(OffState));
			states.Add(GameState.Initialization, typeof(Initialization));
			states.Add(GameState.ShowingTitleScreen, typeof(ShowingTitleScreen));
			states.Add(GameState.PickingMission, typeof(PickingMission));
			states.Add(GameState.PickingCaptain, typeof(PickingCaptain));
			states.Add(GameState.PickingShip, typeof(PickingShip));
			states.Add(GameState.PickingOfficers, typeof(PickingOfficers));
			states.Add(GameState.Traveling, typeof(Traveling));
			states.Add(GameState.Encounter, typeof(Encounter));
			states.Add(GameState.AwayMission, typeof(AwayMission));
			states.Add(GameState.MissionEnd, typeof(MissionEnd));
			states.Add(GameState.GreenlightReminder, typeof(GreenlightReminder));
			
			_fsm = FiniteStateMachine<GameManager, GameState>.GenerateFSM(this, states, GameState.Off);

			// The machine only allows a state to itself until a transition is added, so every path
			// the game requests is opened here.
			_fsm.AddTransition(GameState.Off, GameState.Initialization);
			_fsm.AddTransition(GameState.Initialization, GameState.ShowingTitleScreen);
			_fsm.AddTransition(GameState.ShowingTitleScreen, GameState.PickingMission);
			_fsm.AddTransition(GameState.PickingMission, GameState.PickingCaptain);
			_fsm.AddTransition(GameState.PickingCaptain, GameState.PickingShip);
			_fsm.AddTransition(GameState.PickingShip, GameState.PickingOfficers);
			_fsm.AddTransition(GameState.PickingOfficers, GameState.Traveling);
			_fsm.AddTransition(GameState.Traveling, GameState.Encounter);
			_fsm.AddTransition(GameState.Encounter, GameState.Traveling);
			// The mission ends, by success or game over, from an encounter or during travel.
			_fsm.AddTransition(GameState.Encounter, GameState.GreenlightReminder);
			_fsm.AddTransition(GameState.Traveling, GameState.GreenlightReminder);
			_fsm.AddTransition(GameState.GreenlightReminder, GameState.PickingMission);
		}
		
		/// <summary>
		/// Both time methods forward to the component added in InitTimeManipulator.
		/// </summary>
		public void SetTimeScale(float timeScale)
		{
			this.TimeManipulator.SetTimeScale(timeScale);
		}
		
		public void SlowTime(float seconds, float targetTimeScale)
		{
			this.TimeManipulator.SlowTime(seconds,targetTimeScale);
		}

		/// <summary>
		/// Resets mission and player data before requesting PickingMission, so selection starts
		/// from fresh state; the request can succeed from ShowingTitleScreen or GreenlightReminder,
		/// the two states with a transition into PickingMission.
		/// </summary>
		public void StartNewGame()
		{
			MissionManager.Instance.Reset();
			PlayerManager.Instance.Reset();
			GameManager.Instance.FSM.Request(GameState.PickingMission);
		}
		
		/// <summary>
		/// Records the reason and sets the flag; it requests no state change itself.
		/// </summary>
		public void OnGameOver(string reason)
		{
			Debug.Log("Game over! " + reason);
			GameOver = true;
			GameOverReason = reason;
		}

		/// <summary>
		/// Adjusts the default GUI skin for mobile once, on the first OnGUI call, with
		/// initializedOnGUI guarding later calls.
		/// </summary>
		private void OnGUI()
		{
			if (!initializedOnGUI)
			{
				OnGUIUtils.AdjustDefaultSkinForMobile(true);
				initializedOnGUI = true;
			}
		}
		#endregion
		
		#region States
		/// <summary>
		/// Each state's Enter logs NextState and PreviousState and its Exit logs CurrentState and
		/// NextState, read from the machine while the transition is under way.
		/// </summary>
		public class OffState : FSMState<GameManager, GameState> 
		{
			public override void Enter ()
			{
				Log.Debug("Entering: " + this.FSM.NextState + " from " + this.FSM.PreviousState);
			}
			
			public override void Exit ()
			{
				Log.Debug("Exiting: " + this.FSM.CurrentState + " to " + this.FSM.NextState);
			}
		}
		
		public class Initialization : FSMState<GameManager, GameState> 
		{
			public override void Enter ()
			{
				Log.Debug("Entering: " + this.FSM.NextState + " from " + this.FSM.PreviousState);
			}
			
			public override void Exit ()
			{
				Log.Debug("Exiting: " + this.FSM.CurrentState + " to " + this.FSM.NextState);
			}
		}

		public class ShowingTitleScreen : FSMState<GameManager, GameState> 
		{
			public override void Enter ()
			{
				Log.Debug("Entering: " + this.FSM.NextState + " from " + this.FSM.PreviousState);
				// MainMenu is hidden here because the HideAll inside ShowTitleScreen does not
				// cover MainMenu.
				UIManager.Instance.MainMenu.Hide();
				UIManager.Instance.ShowTitleScreen();
			}
			
			public override void Exit ()
			{
				Log.Debug("Exiting: " + this.FSM.CurrentState + " to " + this.FSM.NextState);
			}
		}

		public class PickingMission : FSMState<GameManager, GameState> 
		{
			public override void Enter ()
			{
				Log.Debug("Entering: " + this.FSM.NextState + " from " + this.FSM.PreviousState);
				// The opening music is started through a message, then the bridge animation is set
				// before the main menu is hidden and MissionManager runs mission selection.
				Messenger.Send("PlayOpeningMusic");
				UIManager.Instance.MainMenu.ShowIdleBridgeAnimation();
				UIManager.Instance.MainMenu.Hide();
				MissionManager.Instance.StartMissionSelection();
			}
			
			public override void Exit ()
			{
				Log.Debug("Exiting: " + this.FSM.CurrentState + " to " + this.FSM.NextState);
			}
		}

		public class PickingCaptain : FSMState<GameManager, GameState> 
		{
			public override void Enter ()
			{
				Log.Debug("Entering: " + this.FSM.NextState + " from " + this.FSM.PreviousState);
				// The traveling ship display is reset here, and the HUD is refreshed both on entry
				// and on exit so it shows the captain picked during this state.
				UIManager.Instance.MainMenu.TravelingShip.Reset();
				UIManager.Instance.MainMenu.ShowIdleBridgeAnimation();
				UIManager.Instance.MainMenu.Show();
				UIManager.Instance.MainMenu.UpdateHUD();
				MissionManager.Instance.StartCaptainSelection();
			}
			
			public override void Exit ()
			{
				Log.Debug("Exiting: " + this.FSM.CurrentState + " to " + this.FSM.NextState);
				UIManager.Instance.MainMenu.UpdateHUD();
			}
		}	
		
		public class MissionEnd : FSMState<GameManager, GameState> 
		{
			public override void Enter ()
			{
				Log.Debug("Entering: " + this.FSM.NextState + " from " + this.FSM.PreviousState);
			}
			
			public override void Exit ()
			{
				Log.Debug("Exiting: " + this.FSM.CurrentState + " to " + this.FSM.NextState);
				
				UIManager.Instance.MainMenu.UpdateHUD();
			}
		}
		
		public class PickingOfficers : FSMState<GameManager, GameState> 
		{
			public override void Enter ()
			{
				Log.Debug("Entering: " + this.FSM.NextState + " from " + this.FSM.PreviousState);
				UIManager.Instance.MainMenu.ShowIdleBridgeAnimation();
				UIManager.Instance.MainMenu.Show();
				MissionManager.Instance.StartOfficerSelection();
			}
			
			public override void Exit ()
			{
				Log.Debug("Exiting: " + this.FSM.CurrentState + " to " + this.FSM.NextState);
				UIManager.Instance.MainMenu.UpdateHUD();
			}
		}	
		
		/// <summary>
		/// Sits between PickingCaptain and PickingOfficers in the transition chain and, like them,
		/// refreshes the HUD on exit with the new pick.
		/// </summary>
		public class PickingShip : FSMState<GameManager, GameState> 
		{
			public override void Enter ()
			{
				Log.Debug("Entering: " + this.FSM.NextState + " from " + this.FSM.PreviousState);
				UIManager.Instance.MainMenu.ShowIdleBridgeAnimation();
				UIManager.Instance.MainMenu.Show();
				MissionManager.Instance.StartShipSelection();
			}
			
			public override void Exit ()
			{
				Log.Debug("Exiting: " + this.FSM.CurrentState + " to " + this.FSM.NextState);
				UIManager.Instance.MainMenu.UpdateHUD();
			}
		}	
		
		public class Traveling : FSMState<GameManager, GameState> 
		{
			public override void Enter ()
			{
				Log.Debug("Entering: " + this.FSM.NextState + " from " + this.FSM.PreviousState);
				// Travel ticks are rolled before the two coroutines start; resource consumption
				// and the ship's travel animation then run side by side, both started through this
				// state's StartCoroutine.
				MissionManager.Instance.RollTravelingTicks();
				UIManager.Instance.MainMenu.ShowIdleBridgeAnimation();
				UIManager.Instance.MainMenu.UpdateHUD();
				UIManager.Instance.MainMenu.Show();
				this.StartCoroutine(MissionManager.Instance.TravelResourceConsumption() );
				this.StartCoroutine(UIManager.Instance.MainMenu.Travel() );
				
			}
			
			public override void Exit ()
			{
				Log.Debug("Exiting: " + this.FSM.CurrentState + " to " + this.FSM.NextState);
			}
		}
		
		public class Encounter : FSMState<GameManager, GameState> 
		{
			public override void Enter ()
			{
				Log.Debug("Entering: " + this.FSM.NextState + " from " + this.FSM.PreviousState);
				// Switches the bridge to its alarm animation and lets MissionManager present the
				// current encounter; from here the machine allows Traveling or GreenlightReminder
				// next.
				UIManager.Instance.MainMenu.ShowAlarmBridgeAnimation();
				UIManager.Instance.MainMenu.Show();
				MissionManager.Instance.ShowCurrentEncounter();
			}
			
			public override void Exit ()
			{
				Log.Debug("Exiting: " + this.FSM.CurrentState + " to " + this.FSM.NextState);
			}
		}
		
		public class AwayMission : FSMState<GameManager, GameState> 
		{
			public override void Enter ()
			{
				Log.Debug("Entering: " + this.FSM.NextState + " from " + this.FSM.PreviousState);
			}
			
			public override void Exit ()
			{
				Log.Debug("Exiting: " + this.FSM.CurrentState + " to " + this.FSM.NextState);
			}
		}

		public class GreenlightReminder : FSMState<GameManager, GameState>
		{
			public override void Enter()
			{
				LanleVan.OrionTrail.UI.CustomScreenFader fader = OrionTrail.UI.CustomScreenFader.Instance;
				
				// Chains four 2-second fades: the screen fades out, the main menu is swapped for
				// the reminder panel, the screen fades back in, then the quote, then the rest of
				// the panel, about 8 seconds in all.
				fader.FadeOut(2f,()=>{
					
					// Hide main menu and show greenlight reminder
					UIManager.Instance.MainMenu.Hide();
					UIManager.Instance.ShowGreenlightReminder();
					
					// Grab reference to the GreenlightReminderUI gameobject
					GreenlightReminderUI ui = GameObject.FindObjectOfType<GreenlightReminderUI>();
					
					// Then fade back in
					fader.FadeIn(2f,()=>{
						
						// Fade in the Quote
						ui.QuoteFader.FadeIn(2f,()=>{
						
							// Then fade in everything else
							ui.EverythingElseFader.FadeIn(2f);
						
						});
						
					});
					
				});
				
				// Sent right away rather than from a fade callback, so the music starts while the
				// screen is still fading out.
				Messenger.Send("PlayTheirContinuingMission");
			}
			
			public override void Exit()
			{
				
			}
		}
		#endregion
	}
}
