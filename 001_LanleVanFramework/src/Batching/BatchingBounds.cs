/*
 * Marks a batching region in the editor and draws it as a translucent box from the object's
 * position and local scale. When a ChildBatchingBounds under it is selected, that child calls
 * OnDrawGizmosFromChild. This redraws the parent box and every other child box at half alpha.
 * Priority and additionalGameObjects are only stored here.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LanleVan.Framework.Batching
{
	public class BatchingBounds : MonoBehaviour
	{
		public int priority = 0;

		public List<GameObject> additionalGameObjects = new List<GameObject>();

		public Color gizmoColor = new Color(0.8f, 0.2f, 0.2f, 0.5f);

		public void OnDrawGizmosSelected()
		{
			Gizmos.color = gizmoColor;
			Gizmos.DrawCube(transform.position, transform.localScale);
		}

		public void OnDrawGizmosFromChild(ChildBatchingBounds callingChild)
		{
			ChildBatchingBounds[] childBoundsArray = GetComponentsInChildren<ChildBatchingBounds>();

			Vector4 realGizmoColor = gizmoColor;
			// Halving alpha makes the unselected boxes fainter, e.g. the default 0.5 becomes 0.25.
			realGizmoColor.w = realGizmoColor.w * 0.5f;

			Gizmos.color = realGizmoColor;
			Gizmos.DrawCube(transform.position, transform.localScale);

			foreach (ChildBatchingBounds child in childBoundsArray)
			{
				// The calling child already drew itself at full gizmo colour.
				if (child != callingChild)
				{
					Gizmos.DrawCube(child.transform.position, child.transform.localScale);
				}
			}
		}
	}
}
