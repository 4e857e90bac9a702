/*
 * While ShouldScroll is set, slides the object right from its start position, wrapping every
 * tileSizeX with Mathf.Repeat so a tiled background loops.
 */
using UnityEngine;

namespace LanleVan.OrionTrail.UI
{
	public class ScrollingBackground : MonoBehaviour
	{
		public float scrollSpeed;
		public float tileSizeX;
		public bool ShouldScroll = false;

		private Vector3 startPosition;

		public void Start () 
		{
			startPosition = transform.position;
		}
		
		public void Update () 
		{
			if (ShouldScroll)
			{
				float newPosition = Mathf.Repeat(Time.time * scrollSpeed, tileSizeX);
				transform.position = startPosition + Vector3.right * newPosition;
			}
		}
	}
}
