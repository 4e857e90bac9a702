using System.Collections.Generic;
using UnityEngine;

namespace LanleVan.Framework.DataFilters
{
	/// <summary>
	/// Filters vector3's so its smoother and more stable
	/// </summary>
	public class Vector3AverageFilter
	{
		// Variables to filter however you want
		// Ex: A player controller may want a faster response of the player input - so it may be more responsive
		// The same smoothing would work for a character payer, so it may have a different smoothing

		// Settings
		protected bool isAngle;
		// We want to have an updatable length, and a lerping history size
		protected int[] currentMaxLength;

		/// <summary>
		/// Setting this clamps each axis to at least 1 and trims the oldest samples to fit.
		/// </summary>
		public Vector3 CurrentMaxLength 
		{
			get { return new Vector3(currentMaxLength[0], currentMaxLength[1], currentMaxLength[2]); }
			set
			{
				for (int i = 0; i < currentMaxLength.Length; i++)
				{
					// The clamp keeps a one-sample history minimum, so averages never divide by an
					// empty count after "Filter".
					currentMaxLength[i] = Mathf.Max(1, (int)value[i]);
					while (history[i].Count > currentMaxLength[i])
						history[i].Dequeue();
				}
			}
		}

		// While the CurrentMaxLength can be changed, we want to save and reset the original size when needed
		protected int[] originalMaxLength;

		public Vector3 OriginalMaxLength
		{
			get { return new Vector3(originalMaxLength[0], originalMaxLength[1], originalMaxLength[2]); }
			set
			{
				for (int i = 0; i < originalMaxLength.Length; i++)
				{
					originalMaxLength[i] = Mathf.Max(1, (int)value[i]);
				}
				// Also applies the new length as current, cancelling nothing but trimming history.
				CurrentMaxLength = value;
			}
		}

		// Respsonsiveness
		protected float lerpTotalTime;
		protected float lerpStartTime;
		protected int[] lerpStartMaxLength;
		protected int[] targetMaxLength;

		// History
		protected List<Queue<float>> history = new List<Queue<float>>();

		// Active Lerps
		protected bool lerpActive = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="Vector3AverageFilter"/> class.
		/// </summary>
		/// <param name="smoothFactor">Original max history length for vector3.xyz</param>
		public Vector3AverageFilter(int smoothFactor) : this(new Vector3(smoothFactor, smoothFactor, smoothFactor), false) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Vector3AverageFilter"/> class.
		/// </summary>
		/// <param name="smoothFactor">Original max history length for vector3.xyz</param>
		/// <param name="isAngle">If set to <c>true</c> is an angle and wraps.</param>
		public Vector3AverageFilter(int smoothFactor, bool isAngle) : this(new Vector3(smoothFactor, smoothFactor, smoothFactor), isAngle) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Vector3AverageFilter"/> class.
		/// </summary>
		/// <param name="smoothFactor">Original max history length for vector3.xyz</param>
		public Vector3AverageFilter(Vector3 smoothFactor) : this(smoothFactor, false) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Vector3AverageFilter"/> class.
		/// </summary>
		/// <param name="smoothFactor">Original max history length for vector3.xyz</param>
		/// <param name="isAngle">If set to <c>true</c> is an angle and wraps.</param>
		public Vector3AverageFilter(Vector3 smoothFactor, bool isAngle)
		{
			currentMaxLength = new int[3];
			originalMaxLength = new int[3];
			targetMaxLength = new int[3];

			for(int i=0; i < currentMaxLength.Length; i++)
				history.Add(new Queue<float>());

			// Init Original Setting
			OriginalMaxLength = smoothFactor;
			this.isAngle = isAngle;
		}

		/// <summary>
		/// Must be called each frame for "LerpMaxLength" to take effect.
		/// </summary>
		public void Update()
		{
			if(lerpActive)
			{
				if(Time.time < lerpStartTime + lerpTotalTime)
				{
					Vector3 newCurrentMaxLength = Vector3.zero;

					for (int i = 0; i < currentMaxLength.Length; i++)
					{
						// Truncating: lerping 10 to 4 over 2 s gives 7 at 1 s; the exact target is
						// set once time elapses.
						float lerpedLength = Mathf.Lerp(lerpStartMaxLength[i], targetMaxLength[i], (Time.time - lerpStartTime) / lerpTotalTime);
						newCurrentMaxLength[i] = (int)lerpedLength;
					}

					CurrentMaxLength = newCurrentMaxLength;
				}
				else
				{
					lerpActive = false;
					CurrentMaxLength = new Vector3(targetMaxLength[0], targetMaxLength[1], targetMaxLength[2]);
				}
			}
		}

		public void LerpMaxLength(float time, Vector3 targetMaxLength)
		{
			for(int i=0; i < this.targetMaxLength.Length; i++)
				this.targetMaxLength[i] = Mathf.Max(1, (int)targetMaxLength[i]);
			lerpTotalTime = time;

			lerpActive = true;
			lerpStartTime = Time.time;
			// Snapshot of the start lengths so repeated updates interpolate from a fixed origin.
			lerpStartMaxLength = new int[] { currentMaxLength[0], currentMaxLength[1], currentMaxLength[2] };
		}
		
		/// <summary>
		/// After clearing, "GetAverage" divides by zero counts until "Filter" is called again.
		/// </summary>
		public void Clear()
		{
			for (int i = 0; i < history.Count; i++)
				history[i].Clear();
		}

		/// <summary>
		/// Updates a vector3 
		/// </summary>
		/// <param name="value">Value to be mixed in with the history to do the average.</param>
		/// <returns>The filtered vector3</returns>
		public Vector3 Filter(Vector3 value)
		{
			for (int i = 0; i < history.Count; i++)
			{
				// Newest sample goes to the back; the oldest leave first once the length is
				// exceeded.
				history[i].Enqueue(value[i]);
				while (history[i].Count > currentMaxLength[i])
					history[i].Dequeue();
			}

			return GetAverage();
		}

		/// <summary>
		/// Gets the average vector3 of the history.
		/// </summary>
		/// <returns>The average vector3 of the history.</returns>
		public Vector3 GetAverage()
		{
			Vector3 average = Vector3.zero;
			for (int i = 0; i < history.Count; i++)
			{
				if (isAngle)
					average[i] = GetAngleAverage(i);
				else
					average[i] = GetStandardAverage(i);
			}

			return average;
		}

		/// <summary>
		/// Gets the average value at i
		/// </summary>
		/// <returns>The standard average.</returns>
		/// <param name="i">The index.</param>
		protected virtual float GetStandardAverage(int i)
		{
			float total = 0;
			foreach (float v in history[i])
			{
				total += v;
			}
			return total / history[i].Count;
		}

		/// <summary>
		/// Gets the angle average of the queue.
		/// </summary>
		/// <returns>The angle average.</returns>
		/// <param name="i">The index.</param>
		protected virtual float GetAngleAverage(int i)
		{
			float x = 0;
			float y = 0;
			foreach (float v in history[i])
			{
				x += Mathf.Sin(Mathf.Deg2Rad * v);
				y += Mathf.Cos(Mathf.Deg2Rad * v);
			}

			float xave = x / history[i].Count;
			float yave = y / history[i].Count;
			return Mathf.Rad2Deg * Mathf.Atan2(xave, yave);
		}
	}
}
