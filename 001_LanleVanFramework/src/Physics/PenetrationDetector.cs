/*
 * Flags this object's collider as penetrated when a legal contact lies more than
 * maxPenetrationAllowed inside it, then fires the callback from Update. Collision callbacks only
 * set a flag, and Update reports it and clears it, so several physics steps within one frame
 * produce at most one callback.
 */
using UnityEngine;

namespace LanleVan.Framework.Physics {
    using Log = LanleVan.Framework.Log.Notify;

    public class PenetrationDetector : PhysicsDetector {
        public float maxPenetrationAllowed = 0.5f;
        public float testLength = 10f;
        private bool penetrationOccurredThisFrame;
        private static Log Log = Log.GetInstance(typeof(PenetrationDetector));

        private void OnCollisionStay(Collision collision) {
            // Once the flag is set, later collisions in the same frame are skipped until Update
            // clears it.
            if (onPhysicsEventCallback == null || penetrationOccurredThisFrame) return;
            if (!IsOnLegalLayer(collision.gameObject)) return;
            if (!HasLegalComponent(collision.gameObject)) return;

            // Each ray starts testLength back along the contact normal and runs testLength along
            // it. With testLength 10, a hit at distance 9.3 means 0.7 of depth, which is above the
            // default 0.5.
            foreach (var contact in collision.contacts) {
                // Raytrace from outside objects to inside
                RaycastHit hit;
                // collider.Raycast will give you the distance to the exit point
                if (collider.Raycast(new Ray(contact.point - contact.normal * testLength, contact.normal), out hit, testLength)) {
                    // The distance it travelled is the "penetration distance"
                    float penetrationDistance = testLength - hit.distance;
                    if (penetrationDistance > maxPenetrationAllowed) {
                        penetrationOccurredThisFrame = true;
                        break;  // Don't need to keep looking
                    }
                }
                else {
                    Log.Debug("PenetrationDetector raycast didn't hit anything. testLength is probably too small.");
                }
            }
        }

        void Update() {
            if (penetrationOccurredThisFrame && onPhysicsEventCallback != null) {
                Debug.Log("You've been penetrated!");
                onPhysicsEventCallback();
            }

            penetrationOccurredThisFrame = false;
        }
    }
}
