/*
 * Draws a child batching box using its direct parent's BatchingBounds colour, then has the parent
 * draw its own box and the sibling boxes. With no parent, or no BatchingBounds on it, only an icon
 * is drawn.
 */
using UnityEngine;

namespace LanleVan.Framework.Batching
{
	public class ChildBatchingBounds : MonoBehaviour
	{
		public void DrawGizmoError()
		{
			Gizmos.DrawIcon(transform.position, "Unhooked.png");
		}

		public void OnDrawGizmosSelected()
		{
			Transform parent = transform.parent;
			if(parent == null)
			{
				DrawGizmoError();
				return;
			}

			GameObject parentGameObject = parent.gameObject;
			// Only the immediate parent is checked, not higher ancestors.
			BatchingBounds parentReal = (BatchingBounds)parentGameObject.GetComponent(typeof(BatchingBounds));

			if (parentReal != null)
			{
				Gizmos.color = parentReal.gizmoColor;
				Gizmos.DrawCube(transform.position, transform.localScale);
				parentReal.OnDrawGizmosFromChild(this);
			}
			else
			{
				DrawGizmoError();
			}
		}
	}
}
