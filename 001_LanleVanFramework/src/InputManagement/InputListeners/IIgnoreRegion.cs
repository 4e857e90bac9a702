using UnityEngine;

namespace LanleVan.Framework.InputManagement.InputListeners
{
	/// <summary>
	/// Reports whether input at a screen point should be ignored.
	/// </summary>
	public interface IIgnoreRegion
	{
		/**
		 * Should Filter out events that happen to be in a ignored region by returning true or false.
		 */
		bool PointIgnored(Vector2 point);
	}
}
