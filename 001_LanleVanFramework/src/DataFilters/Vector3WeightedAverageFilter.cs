/*
 * Keeps the base filter's history and length handling but weights newer samples more. Samples get
 * weights 1, 2, 3 and so on in queue order, oldest first, for both the plain and the angle
 * average.
 */
using UnityEngine;

namespace LanleVan.Framework.DataFilters
{
	/// <summary>
	/// Filters vector3's so its smoother and more stable
	/// </summary>
	public class Vector3WeightedAverageFilter : Vector3AverageFilter
	{
		public Vector3WeightedAverageFilter(int smoothFactor) : base(new Vector3(smoothFactor, smoothFactor, smoothFactor), false) { }

		public Vector3WeightedAverageFilter(int smoothFactor, bool isAngle) : base(new Vector3(smoothFactor, smoothFactor, smoothFactor), isAngle) { }

		public Vector3WeightedAverageFilter(Vector3 smoothFactor) : base(smoothFactor, false) { }

		public Vector3WeightedAverageFilter(Vector3 smoothFactor, bool isAngle) : base(smoothFactor, isAngle) { }

		protected override float GetStandardAverage(int i)
		{
			float total = 0;
			float total_weight = 0;
			float current_weight = 1;

			// Example: history 10, 20, 30 gives (1·10 + 2·20 + 3·30) / 6 = 140/6 ≈ 23.33, against
			// a plain average of 20.
			foreach (float value in history[i])
			{
				total += current_weight * value;
				total_weight += current_weight;
				current_weight++;
			}

			return total / total_weight;
		}

		/// <summary>
		/// Gets the weighted angle average of the queue.
		/// </summary>
		/// <returns>The weighted angle mean.</returns>
		/// <param name="i">The index.</param>
		protected override float GetAngleAverage(int i)
		{
			float weight = 1.0f;
			float weights = 0;
			float x = 0;
			float y = 0;
			foreach (float value in history[i])
			{
				// Averaging weighted sines and cosines handles wraparound. Example: 350 (weight 1)
				// then 10 (weight 2) gives about 3.4 degrees, not a value near 123. The result
				// lies within ±180.
				x += weight * Mathf.Sin(Mathf.Deg2Rad * value);
				y += weight * Mathf.Cos(Mathf.Deg2Rad * value);
				weights += weight;
				weight++;
			}

			float xave = x / weights;
			float yave = y / weights;
			return Mathf.Rad2Deg * Mathf.Atan2(xave, yave);
		}
	}
}
