/*
 * Each frame, turns this object to face the way the main camera faces, with world up, whenever a
 * main camera exists.
 */
using UnityEngine;

namespace LanleVan.Framework.Utility
{
	public class AlignWithCamera : MonoBehaviour 
	{
		private void Update() 
		{
			if (Camera.main != null)
			{
				transform.LookAt(transform.position + Camera.main.transform.forward, Vector3.up);
			}
		}
	}
}
