/*
 * Keeps exactly one direct child active at a time, ordered by name. Start gathers and hides the
 * children, then shows the first one. SetActiveChild and the next/previous steps switch between
 * children by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LanleVan.Framework.Utility
{
	public class ChildSwitcher : MonoBehaviour
	{
		private int _activeChildIndex;

		/// <summary>
		/// Filled only in Start, so switching before Start sees an empty list and activates
		/// nothing.
		/// </summary>
		List<GameObject> children = new List<GameObject>();
		
		public int ActiveChildIndex
		{
			get
			{
				return _activeChildIndex;
			}
			private set
			{
				_activeChildIndex = value;
			}
		}
		
		public GameObject ActiveChild
		{
			get
			{
				return (ActiveChildIndex >= 0 && ActiveChildIndex < children.Count) ? children[ActiveChildIndex] : null;
			}
		}
		
		private void Start()
		{
			foreach (Transform child in transform)
			{
				children.Add(child.gameObject);
				child.gameObject.SetActive(false);
			}
			// Sorting after collection makes index 0 the child whose name sorts first, not the
			// first in hierarchy order.
			children.Sort((a, b) => a.name.CompareTo(b.name));
			ActiveChildIndex = 0;
			if (children.Count > 0)
				children[ActiveChildIndex].SetActive(true);
		}
		
		public void SetActiveChild(int index)
		{
			// Only an in-range index is hidden, so an earlier out-of-range value is skipped
			// safely.
			if (ActiveChildIndex >= 0 && ActiveChildIndex < children.Count)
			{
				children[ActiveChildIndex].SetActive(false);
			}
			ActiveChildIndex = index;
			// An index outside 0..Count-1 is still stored, but it leaves every child hidden and
			// makes ActiveChild return null.
			if (ActiveChildIndex >= 0 && ActiveChildIndex < children.Count)
			{
				children[ActiveChildIndex].SetActive(true);
			}
		}

		public void SetNextChildActive()
		{
			SetActiveChild(MathHelper.Modulo(ActiveChildIndex + 1, children.Count));
		}

		public void SetPreviousChildActive()
		{
			SetActiveChild(MathHelper.Modulo(ActiveChildIndex - 1, children.Count));
		}
	}
}
