/*
 * Data-free Unity PropertyAttribute that only tags a field for an inspector drawer.
 */
using UnityEngine;

namespace LanleVan.Framework.Attributes
{
	public class EnumFlagsAttribute : PropertyAttribute
	{
		public EnumFlagsAttribute()
		{
		}
	}
}
