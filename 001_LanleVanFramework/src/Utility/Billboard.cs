/*
 * Turns an object every frame to match the main camera's orientation, keeping the rotation it
 * started with as an offset.
 */
using UnityEngine;

namespace LanleVan.Framework.Utility
{
    public class Billboard : MonoBehaviour
    {

        private Vector3 _initialRotation;


        void Update()
        {
            if (Camera.main != null)
            {
                // Aims one unit along the camera's forward from the object, so it faces the
                // camera's direction rather than the camera's position.
                var targetPos = transform.position + Camera.main.transform.rotation * Vector3.forward;
                var targetOrientation = Camera.main.transform.rotation * Vector3.up;

                transform.LookAt(targetPos, targetOrientation);
                // Adds the Awake rotation in Euler angles; for example, an initial 90 on Y turns
                // the result 90 degrees further.
                transform.localEulerAngles += _initialRotation;
            }
        }

        /// <summary>
        /// Captured before any Update changes the rotation.
        /// </summary>
        public void Awake()
        {
            _initialRotation = transform.localEulerAngles;
        }
    }
}
