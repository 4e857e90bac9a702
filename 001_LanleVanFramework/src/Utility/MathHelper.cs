using UnityEngine;

namespace LanleVan.Framework.Utility
{
	/// <summary>
	/// Small math helpers for input gestures and cycling through indices.
	/// </summary>
	public static class MathHelper
	{
		public static Vector2 GetMidPoint(Vector2 a, Vector2 b)
		{
			return (a + b) * 0.5f;
		}

		/// <summary>
		/// Signed angle in degrees that turns from onto to, counter-clockwise positive, in (-180, 180].
		/// </summary>
		public static float GetAngle(Vector2 from, Vector2 to)
		{
			return Mathf.Atan2(from.x * to.y - from.y * to.x, Vector2.Dot(from, to)) * Mathf.Rad2Deg;
		}

		/// <summary>
		/// Remainder that is never negative, e.g. Modulo(-1, 3) is 2.
		/// </summary>
		public static int Modulo(int value, int divisor)
		{
			return ((value % divisor) + divisor) % divisor;
		}
	}
}
