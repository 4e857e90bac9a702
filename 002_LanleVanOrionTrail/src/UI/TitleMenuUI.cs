/*
 * Runs the title screen. A "press any key" prompt pulses until any key or mouse button is pressed,
 * then the button panel widens in, followed by the extra links. Panels are collapsed by setting
 * their x scale to 0. ExpandCollapse, a coroutine, opens or closes them by tweening that scale
 * over 0.2 seconds and runs a callback when done.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace LanleVan.OrionTrail.UI
{
	public class TitleMenuUI : Menu 
	{
		public GameObject ButtonContainer;

		public GameObject SupportUs;

		public GameObject OnlyAPrototype;

		public GameObject Bandcamp;

		public GameObject Instructions;

		public Text PressAnyKey;

		private enum MenuAction
		{
			Expand,
			Collapse,
		}

		public void Awake() 
		{
			base.Awake();
			// Panels stay active but start squashed to zero width, so opening them is only a scale
			// tween.
			Vector3 newScale = new Vector3(0, 1, 1);
			ButtonContainer.gameObject.transform.localScale = newScale;
			Instructions.gameObject.transform.localScale = newScale;

			ButtonContainer.SetActive(true);
			Instructions.SetActive(true);
		}

		public void Start() 
		{
			StartCoroutine(WaitForAnyKey());	
		}

		private IEnumerator WaitForAnyKey() 
		{ 
			bool anyKeyPressed = false;
			bool clickDetected = false;

			// The prompt swings between 0.2 alpha and the alpha it starts with, taking 0.75
			// seconds each way.
			bool brighten = true;
			float darkAlpha = 0.2f;
			float lightAlpha = PressAnyKey.canvasRenderer.GetAlpha();
			float duration = 0.75f;
			float newAlpha;

			while (!anyKeyPressed && !clickDetected)
			{
				newAlpha = PressAnyKey.canvasRenderer.GetAlpha();
				// The compares succeed only once CrossFadeAlpha has reached its target, within
				// float rounding, so each fade finishes before the next one starts.
				if (brighten && Mathf.Approximately(newAlpha, lightAlpha))
				{
					PressAnyKey.CrossFadeAlpha(darkAlpha, duration, false);
					brighten = !brighten;
				}
				else if (!brighten && Mathf.Approximately(newAlpha, darkAlpha))
				{
					PressAnyKey.CrossFadeAlpha(lightAlpha, duration, false);
					brighten = !brighten;
				}

				yield return null;

				anyKeyPressed = Input.anyKey;
				clickDetected = (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2));
			}

			OnAnyKey();
		}

		public void OnAnyKey() 
		{
			PressAnyKey.gameObject.SetActive(false);
			// The extra links appear only after the button panel has fully widened.
			IEnumerator coroutine = ExpandCollapse(ButtonContainer, MenuAction.Expand, () => 
			{ 
				SupportUs.SetActive(true);
				OnlyAPrototype.SetActive(true);
				Bandcamp.SetActive(true);
			});
			StartCoroutine(coroutine);
		}

		public void OnPlay() 
		{
			Debug.Log ("OnPlay clicked");

			Game.GameManager.Instance.FSM.Request(Game.GameManager.GameState.PickingMission);
		}

		public void OnInstructions() 
		{
			IEnumerator coroutine = ExpandCollapse(Instructions, MenuAction.Expand, () =>
			{

			});
			StartCoroutine(coroutine);
		}

		public void OnCloseInstructions()
		{
			IEnumerator coroutine = ExpandCollapse(Instructions, MenuAction.Collapse, () =>
			{
			});
			StartCoroutine(coroutine);
		}

		public void OnGreenlight() 
		{
			ExternalLinks.OpenGreenlight();
		}

		public void OnBandcamp() 
		{
			ExternalLinks.OpenBandcamp();
		}

		public override void OnButtonClicked(OTButton button)
		{
		}

		private IEnumerator ExpandCollapse(GameObject target, MenuAction menuAction, System.Action callback)
		{
			float duration = 0.2f;
			float time = 0f;

			float startValue; 
			float endValue;
			// The tween always starts from the fixed start value, not the current scale, so
			// collapsing an already closed panel snaps it to full width first.
			if (menuAction == MenuAction.Expand)
			{
				startValue = 0f;
				endValue = 1f;
			}
			else
			{
				startValue = 1f;
				endValue = 0f;
			}

			Vector3 newScale = target.transform.localScale;
			while (newScale.x != endValue)
			{
				// Mathf.Lerp clamps time/duration to 1, so once 0.2 seconds have passed the scale
				// equals endValue exactly and the loop ends. Halfway through an expand, at 0.1
				// seconds, x is 0.5.
				float newValue = Mathf.Lerp(startValue, endValue, time/duration);
				newScale = target.transform.localScale;
				newScale.x = newValue;
				target.transform.localScale = newScale;

				time += Time.deltaTime;

				yield return null;
			}

			callback();
			yield break;
		}
	}
}
