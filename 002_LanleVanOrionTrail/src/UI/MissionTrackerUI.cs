/*
 * Moves this object along x from StartTravelPosition toward EndTravelPosition in equal steps, one
 * per rolled encounter. Awake subscribes to the rolled-encounters message, which sets the step
 * size. Each StartTravel(true) then lerps one step over the manager's travel time, and
 * StartTravel(false) advances the step counter for the next leg. Reset clears the counter and puts
 * x back at the start of the last leg.
 */
using UnityEngine;
using LanleVan.OrionTrail.Game;
using Messenger = LanleVan.Framework.Messenger.Messenger;
using System.Collections;

namespace LanleVan.OrionTrail.UI {
	public class MissionTrackerUI : MonoBehaviour {
		private float _startTravelPositionX;
		private float _endTravelPositionX;
		private int _step;
		private int _rolledEncounterCount;
		private bool _traveling;
		private float _rate;

		public GameObject StartTravelPosition;
		public GameObject EndTravelPosition;
		private int _currentStep = 0;

		public void Awake() {
			Messenger.Accept(MissionManager.RolledEncounters, RolledEncounters);
		}

		public void RolledEncounters() {
			this._rolledEncounterCount = MissionManager.Instance.GetTotalRolledEncounters();
			// The step is the total x distance divided by the encounter count and rounded up to an
			// int; for example, start 10, end 0 and 3 encounters gives ceil(3.33) = 4.
			this._step = Mathf.CeilToInt((this.StartTravelPosition.transform.position.x - this.EndTravelPosition.transform.position.x) / this._rolledEncounterCount);
		}

		public void StartTravel(bool shouldTravel) {
			this._traveling = shouldTravel;
			if (this._traveling == false) {
				this._currentStep++;
				return;
			}
			// Leg n begins n steps left of the start; for example, start 10, step 4 and
			// _currentStep 2 run from x 2 to -2.
			this._startTravelPositionX = this.StartTravelPosition.transform.position.x - this._currentStep * this._step;
			this._endTravelPositionX = this._startTravelPositionX - this._step;
			this._rate = 1.0f / MissionManager.Instance.TravelTimeInSec;
			StartCoroutine(this.Travel());
		}

		public IEnumerator Travel() {
			float i = 0.0f;
			while (i < 1.0f) {
				Vector3 transformPosition = this.transform.position;
				transformPosition.x = Mathf.Lerp(this._startTravelPositionX, this._endTravelPositionX, i);
				i += this._rate * Time.deltaTime;
				this.transform.position = transformPosition;
				yield return null;
			}
			// The loop stops before i reaches 1, so the position is snapped to the exact end.
			Vector3 newPos = this.transform.position;
			newPos.x = this._endTravelPositionX;
			this.transform.position = newPos;
		}

		public void Reset() {
			this._currentStep = 0;
			Vector3 transformPosition = this.transform.position;
			transformPosition.x = this._startTravelPositionX;
			this.transform.position = transformPosition;
		}
	}
}
