/*
 * Curve drawing hook: DrawCurve is virtual and draws nothing here, so a subclass supplies the
 * drawing.
 */
using UnityEngine;

namespace LanleVan.Framework.Graph
{
	public class DrawAdapter
	{
		public virtual void DrawCurve (Vector3 start, Vector3 end, 
		                               Vector3 startTangent, Vector3 endTangent, 
		                               Color color, float width)
		{
			// no plugin loaded
		}
	}
}
