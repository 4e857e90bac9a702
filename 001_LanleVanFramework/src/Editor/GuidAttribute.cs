using UnityEngine;

namespace LanleVan.Framework.Editor
{
	/// <summary>
	/// Marker attribute for fields; it carries no data.
	/// </summary>
	public class GuidAttribute : PropertyAttribute
	{
		public GuidAttribute()
		{
		}
	}
}
