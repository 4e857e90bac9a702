/*
 * Turns the object each frame to face along the main camera's horizontal view direction, then
 * reapplies its starting local rotation as an offset.
 */
namespace LanleVan.Framework.Utility
{
    using UnityEngine;

	// Billboard class that only affects the rotation around the y-axis.
	public class AxialBillboard : MonoBehaviour {
		
		private Quaternion initLocalRotation;
		
		private void Start()
        {
			initLocalRotation = transform.localRotation;
		}
		
		private void Update()
        {
			if ( Camera.main != null )
            {
				Vector3 newTarget = transform.position + Camera.main.transform.forward;
				// Flattening the target to the object's own height keeps the turn around the
				// vertical axis only.
				newTarget.y = transform.position.y;
				transform.LookAt( newTarget, Vector3.up );
				transform.localRotation = transform.localRotation * initLocalRotation;
			}
		}
	}
}
