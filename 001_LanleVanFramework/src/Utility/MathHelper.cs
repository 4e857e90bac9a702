using UnityEngine;

namespace LanleVan.Framework.Utility
{
	/// <summary>
	/// Small math helpers for screen-space input and index wrapping.
	/// </summary>
	public static class MathHelper
	{
		/// <summary>
		/// The point halfway between a and b.
		/// </summary>
		public static Vector2 GetMidPoint(Vector2 a, Vector2 b)
		{
			return (a + b) * 0.5f;
		}

		/// <summary>
		/// Signed angle in degrees that turns from onto to; counter-clockwise is positive, so
		/// right to up gives 90 and up to right gives -90.
		/// </summary>
		public static float GetAngle(Vector2 from, Vector2 to)
		{
			return Mathf.Atan2(from.x * to.y - from.y * to.x, Vector2.Dot(from, to)) * Mathf.Rad2Deg;
		}

		/// <summary>
		/// Remainder that is never negative for a positive divisor: Modulo(-1, 3) is 2.
		/// </summary>
		public static int Modulo(int value, int divisor)
		{
			int result = value % divisor;
			return result < 0 ? result + divisor : result;
		}
	}
}
