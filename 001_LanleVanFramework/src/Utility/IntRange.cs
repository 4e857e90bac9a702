using System;

namespace LanleVan.Framework.Utility
{
	/// <summary>
	/// Inclusive integer interval: 3..5 contains 3 and 5, and a Minimum above Maximum contains
	/// nothing.
	/// </summary>
	[Serializable]
	public class IntRange
	{
		public int Minimum;
		public int Maximum;

		public bool Contains(int input)
		{
			return Minimum <= input && input <= Maximum;
		}
	}
}
