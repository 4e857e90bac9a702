using UnityEngine;

namespace LanleVan.Framework.DataFilters
{
	/// <summary>
	/// Provides Average Filtering of incoming float values
	/// </summary>
	public class FloatAverageFilter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FloatAverageFilter"/> class.
		/// </summary>
		/// <param name="smoothFactor">The smooth factor.</param>
		public FloatAverageFilter(int smoothFactor)
			: this(smoothFactor, false)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="FloatAverageFilter"/> class.
		/// </summary>
		/// <param name="smoothFactor">The smooth factor.</param>
		/// <param name="isAngle">if set to <c>true</c> [is angle].</param>
		public FloatAverageFilter(int smoothFactor, bool isAngle)
		{
			// smoothFactor is the window length and must be at least 1. With 0, the index modulo
			// divides by zero.
			this.history = new float[smoothFactor];
			this.isAngle = isAngle;
		}

		/// <summary>
		/// Clears the filter's cached value.
		/// </summary>
		public void Clear()
		{
			// Old samples stay in history but are not read again, because usedCount restarts from
			// writes.
			writes = 0;
			index = 0;
		}


		/// <summary>
		/// Filters the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public float Filter(float value)
		{
			history[index] = value;
			index = (index + 1) % history.Length;
			writes++;
			// Until the ring is full, history[0..usedCount-1] holds exactly the samples written,
			// so averaging that prefix is correct.
			int usedCount = (writes < history.Length) ? writes : history.Length;

			if (usedCount == 1)
				return value;

			if (isAngle)
				return this.GetAngleAverage(usedCount);
			else
				return this.GetStandardAverage(usedCount);
		}

		private float GetStandardAverage(int usedCount)
		{
			float sum = 0;

			for (int i = 0; i < usedCount; i++)
				sum += history[i];

			return sum / usedCount;
		}

		/// <summary>
		/// Averages unit vectors so values across the wrap come out right: 350 and 10 give 0, not
		/// 180. The result lies between -180 and 180.
		/// </summary>
		private float GetAngleAverage(int usedCount)
		{
			float sinSum = 0f;
			float cosSum = 0f;

			for (int i = 0; i < usedCount; i++)
			{
				sinSum += Mathf.Sin(Mathf.Deg2Rad * history[i]);
				cosSum += Mathf.Cos(Mathf.Deg2Rad * history[i]);
			}

			float sinAverage = sinSum / usedCount;
			float cosAverage = cosSum / usedCount;

			return Mathf.Rad2Deg * Mathf.Atan2(sinAverage, cosAverage);
		}


		private float[] history;
		private int index;
		private int writes;
		private bool isAngle;

	}
}
