using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using LanleVan.Framework.Extensions;

namespace LanleVan.Framework.Physics {
    /// <summary>
    /// Reports a crush when collisions from a legal squeezer push on this body from roughly
    /// opposite sides for at least durationThreshold seconds. Normals are gathered during a physics
    /// step, tested and cleared in LateFixedUpdate, latched in squeezedThisFrame and timed in
    /// Update.
    /// </summary>
    public class CrushDetector : PhysicsDetector {
        public int maxPairwiseComparisons = 5;
        public float angleThreshold = 150f;        // Also used if normal count is less than maxPairwiseComparisons
        public float vectorSumThreshold = 0.25f;   // Always used; the only test once normal count reaches maxPairwiseComparisons
        public float durationThreshold = 0.1f;     // Time in seconds to be squeezed before calling the callback
        private List<Vector3> collisionNormals = new List<Vector3>();
        private bool hasLegalSqueezer = false;
        private bool isBeingSqueezed = false;
        private float squeezeStartTime;
        private bool squeezedThisFrame = false;
        private bool latchFromLastFrame = false;

        private void Start() {
            this.EnableEarlyUpdate(EarlyUpdate);
            this.EnableLateFixedUpdate(LateFixedUpdate);
        }

        /// <summary>
        /// Marks the latch as last frame's, so the next physics step replaces it; a frame that runs
        /// no physics step keeps the last step's result.
        /// </summary>
        private void EarlyUpdate() {
            latchFromLastFrame = true;
        }

        private void OnCollisionStay(Collision collision) {
            if (onPhysicsEventCallback == null) return;
            if (!IsOnLegalLayer(collision.gameObject)) return;
            // One legal squeezer is enough for the whole step, so normals from the other
            // legal-layer objects still count toward the test.
            if (HasLegalComponent(collision.gameObject)) hasLegalSqueezer = true;

            Vector3 normal = Vector3.zero;
            foreach (var contact in collision.contacts) {
                normal += contact.normal;
            }
            // Normalizing this gives us something we can use to compare with other collisions later
            normal.Normalize();
            // Each colliding object adds one averaged unit normal. If its contact normals cancel
            // out, the sum stays near zero and Normalize leaves it at zero.
            collisionNormals.Add(normal);
        }

        void LateFixedUpdate() {
            if (latchFromLastFrame) {
                squeezedThisFrame = false;
                latchFromLastFrame = false;
            }
            if (IsSqueezed()) {
                squeezedThisFrame = true;
            }
            // The list only ever holds one physics step's collisions, because OnCollisionStay
            // refills it each step.
            collisionNormals.Clear();
            hasLegalSqueezer = false;
        }

        void Update() {
            if (squeezedThisFrame) {
                // If this is the first frame of being squeezed, start the timer
                if (!isBeingSqueezed) {
                    isBeingSqueezed = true;
                    squeezeStartTime = Time.time;
                }

                // Has been squeezed for at least durationThreshold seconds
                if ((Time.time - squeezeStartTime >= durationThreshold) && onPhysicsEventCallback != null) {
                    Debug.Log("You've been crushed!");
                    onPhysicsEventCallback();
                }
            } else {
                // A single frame without a squeeze restarts the timer.
                isBeingSqueezed = false;
            }
        }

        private bool IsSqueezed() {
            if (!hasLegalSqueezer) {
                return false;
            }

            // One push direction can't squeeze from two sides.
            if (collisionNormals.Count < 2) {
                return false;
            }

            // For small amounts of collisions, try the sum vector test first
            // If that fails, then fall back on the pairwise threshold test
            else if (collisionNormals.Count < maxPairwiseComparisons) {
                return IsSqueezedVectorSum() || IsSqueezedPairwise();
            }
            else {
                // Pairwise is skipped for larger counts because its cost grows with pairs: 5
                // normals already give 10.
                return IsSqueezedVectorSum();
            }
        }

        private bool IsSqueezedPairwise() {
            // Pairwise loop
            for (int i = 0; i < collisionNormals.Count - 1; i++) {
                for (int j = i + 1; j < collisionNormals.Count; j++) {
                    float angle = Vector3.Angle(collisionNormals[i], collisionNormals[j]);
                    if (angle > angleThreshold) {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool IsSqueezedVectorSum() {
            if (collisionNormals.Count < 2) {
                return false;
            }

            // Get the sum of all collision normals
            Vector3 sum = Vector3.zero;
            foreach (var normal in collisionNormals) {
                sum += normal;
            }

            // Opposing unit normals cancel. (0,1,0) + (0,-1,0) has magnitude 0, and three normals
            // 120° apart also sum to about 0, both under 0.25.
            return sum.magnitude < vectorSumThreshold;
        }
    }
}
