using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LanleVan.Framework.Utility
{
	/// <summary>
	/// Carries both values to LerpTime, because starting a coroutine by name passes only one
	/// argument.
	/// </summary>
	public class TimeLerpData
	{
		public float seconds;
		public float targetTimeScale;

		public TimeLerpData(float seconds, float targetTimeScale)
		{
			this.seconds = seconds;
			this.targetTimeScale = targetTimeScale;
		}
	}
	
	public class TimeManipulator : MonoBehaviour
	{
		private float _targetTimeScale;
		private float _seconds;  // For how long is it supposed to slow down
		/// <summary>
		/// Share of the total duration spent easing in, and again easing out. With 0.1 and 5 s,
		/// each ease takes 0.5 s.
		/// </summary>
		private float _lerpPercentage;  // lerp percentage at the beginning and end of slowdown
		
		public bool IsSlow { get; set; }

		/// <summary>
		/// Load up of the TimeManipulator.
		/// </summary>
		public void Awake()
		{
			IsSlow = false;
			_lerpPercentage = 0.1f; 
		}

		public void OnDestroy()
		{
			StopAllCoroutines();
		}

		/// <summary>
		/// Divides the by the time scale of the game.
		/// </summary>
		/// <returns>The by time scale.</returns>
		/// <param name="numerator">Numerator.</param>
		/// <param name="defaultValue">Default value.</param>
		public static float DivideByTimeScale(float numerator, float defaultValue)
		{
			// A paused game (scale 0) returns defaultValue instead of dividing by zero.
			if(Time.timeScale == 0.0f)
			{
				return defaultValue;
			}
			return numerator / Time.timeScale;
		}

		/// <summary>
		/// Divides the by the time scale of the game.
		/// </summary>
		/// <returns>The by time scale.</returns>
		/// <param name="numerator">Numerator.</param>
		/// <param name="defaultValue">Default value.</param>
		public static Vector3 DivideByTimeScale(Vector3 numerator, Vector3 defaultValue)
		{
			if(Time.timeScale == 0.0f)
			{
				return defaultValue;
			}
			return numerator / Time.timeScale;
		}

		/// <summary>
		/// Divides the by the delta time
		/// </summary>
		/// <returns>The by delta time.</returns>
		/// <param name="numerator">Numerator.</param>
		/// <param name="defaultValue">Default value.</param>
		public static float DivideByDeltaTime(float numerator, float defaultValue)
		{
			if(Time.deltaTime == 0.0f)
			{
				return defaultValue;
			}
			return numerator / Time.deltaTime;
		}

		/// <summary>
		/// Divides the by the delta time
		/// </summary>
		/// <returns>The by delta time.</returns>
		/// <param name="numerator">Numerator.</param>
		/// <param name="defaultValue">Default value.</param>
		public static Vector3 DivideByDeltaTime(Vector3 numerator, Vector3 defaultValue)
		{
			if(Time.deltaTime == 0.0f)
			{
				return defaultValue;
			}
			return numerator / Time.deltaTime;
		}

		/// <summary>
		/// Sets the time scale between 0 and 1. The closer the value is to 0 the slower the time.
		/// </summary>
		/// <param name="timeScale"></param>
		public void SetTimeScale(float timeScale)
		{
			// Stops any running slowdown so its later lerp can't overwrite this scale.
			StopAllCoroutines(); // This is so if one might collide with another set TimeScale.
			IsSlow = (timeScale == 1.0f ? false : true);
			Time.timeScale = Mathf.Min(1f, Mathf.Max(0f, timeScale));
			// Scaling the physics step with time keeps 50 physics steps per real second. Scale 0.5
			// gives 0.01.
			Time.fixedDeltaTime = Time.timeScale * 0.02f;
		}

		public void SlowTime(float seconds, float targetTimeScale)
		{
			IsSlow = true;
			StopAllCoroutines(); // This is so if one might collide with another set TimeScale.
			_seconds = seconds;
			_targetTimeScale = targetTimeScale;
			StartCoroutine("ExecuteSlowTime");

		}

		private IEnumerator ExecuteSlowTime()
		{
			// Ease in, hold, then ease back to 1. Five seconds with 0.1 gives 0.5 s in, a 4 s hold
			// and 0.5 s out.
			yield return StartCoroutine("LerpTime", new TimeLerpData(_lerpPercentage * _seconds, _targetTimeScale));
			
			// WaitForSeconds counts scaled time, so multiplying by the current scale gives real
			// seconds. A 4 s hold at scale 0.2 waits 0.8 scaled seconds.
			yield return new WaitForSeconds (Time.timeScale * ( _seconds - (_lerpPercentage * _seconds * 2.0f) )); // Hold the effect
			
			yield return StartCoroutine("LerpTime", new TimeLerpData(_lerpPercentage * _seconds, 1f));
		}

		private IEnumerator LerpTime( TimeLerpData data )
		{
			float elapsedTime = 0f;
			float lerpValue = 0f;
			// Captured once, so each lerp runs from the scale in effect when it started.
			float normalTimeScale = Time.timeScale;
			
			while (lerpValue < 1f) 
			{
				// Dividing by the scale turns scaled frame time into real time, so data.seconds is
				// measured in real seconds.
				elapsedTime += Time.deltaTime * (1f / Time.timeScale);
				lerpValue = elapsedTime / data.seconds;
				lerpValue = Mathf.Min (1f, Mathf.Max(0f, lerpValue));
				
				var newCurvedTimeScale = Mathf.Lerp (normalTimeScale, data.targetTimeScale, lerpValue);
				
				// The 0.01 floor keeps the division above from hitting zero. Targets below 0.01
				// settle at 0.01.
				newCurvedTimeScale = Mathf.Min (1f, Mathf.Max(0.01f, newCurvedTimeScale));
				
				Time.timeScale = newCurvedTimeScale;
				Time.fixedDeltaTime = Time.timeScale * 0.02f;
				yield return null;
			}
		}

	} // end class TimeManipulator
}
