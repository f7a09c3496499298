/*
 * Manages the character's ragdoll rigidbodies. It sets velocity on all of them at once or reads
 * their fastest or average velocity, and toggles colliders and kinematic state. OnEnable records
 * each limb's resting distance to its parent and starts Fixer on the fixed update. While the
 * ragdoll is active, Fixer pulls stretched limbs back to that distance, adds drag and evens out
 * velocities. After long enough flickering on the ground, it stops the ragdoll. The toggles skip
 * components on the controller's own GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using Utility;
using BombIt;

namespace BombItCore
{
    public class RagdollController : MonoBehaviour
    {
        public PhysicMaterial PhysicMaterial;

        public CollisionDetectionMode collisionDetectionMode = CollisionDetectionMode.Continuous;
        public List<Collider> colliders = new List<Collider>();
        public List<Rigidbody> rigidbodies = new List<Rigidbody>();
        public Dictionary<Rigidbody, float> ParentDistances = new Dictionary<Rigidbody, float>();

        /// <summary>
        /// Write-only. Setting it does the same thing as SetVelocity.
        /// </summary>
        public Vector3 Velocity
        {
            set
            {
                foreach (Rigidbody rb in rigidbodies)
                {
                    rb.velocity = value;
                }
            }
        }

        public float MaxVelocityMagnitude
        {
            get
            {
                return MaxVelocity.magnitude;
            }
        }
        /// <summary>
        /// Bodies are compared by squared magnitude, and on a tie the earlier body is kept. An
        /// empty list returns zero.
        /// </summary>
        public Vector3 MaxVelocity
        {
            get
            {
                Vector3 maxVelocity = Vector3.zero;
                foreach (Rigidbody rb in rigidbodies)
                {
                    if(maxVelocity.sqrMagnitude < rb.velocity.sqrMagnitude)
                    {
                        maxVelocity = rb.velocity;
                    }
                }
                return maxVelocity;
            }
        }

        public Vector3 AverageVelocity
        {
            get
            {
                Vector3 avarageVelocity = new Vector3();
                float count = 0;
                foreach (Rigidbody rb in rigidbodies)
                {
                    // Bodies at 1 unit/s or slower are left out of the average. If every body is
                    // that slow, the result is a zero vector.
                    if (rb.velocity.magnitude > 1)
                    {
                        avarageVelocity += rb.velocity;
                        count++;
                    }
                }
                if(count > 0)
                {
                    avarageVelocity = avarageVelocity / count;
                }
                return avarageVelocity;
            }
        }

        private void OnEnable()
        {
            CalculateParentDistances();
            // The micro-coroutine advances once per fixed update and ends when IsActive turns
            // false. A later OnEnable starts a new loop.
            MainThreadDispatcher.StartFixedUpdateMicroCoroutine(Fixer());
        }
        IEnumerator Fixer()
        {
            float flickeringTime = 0;
            bool flickered = false;
            while (this.IsActive())
            {
                if (Character.Instance.bzRagdoll.IsRagdolled)
                {
                    foreach (KeyValuePair<Rigidbody, float> pd in ParentDistances)
                    {
                        float distance = Vector3.Distance(pd.Key.transform.position, pd.Key.transform.parent.position);
                        // A limb counts as stretched once its distance is more than 1.2 times its
                        // recorded one. With a recorded 0.5, that means beyond 0.6.
                        if (pd.Value < distance / 1.2f)
                        {
                            // Keeps the local direction and sets its length back to the recorded
                            // distance. Each correction adds 1 more angular drag.
                            pd.Key.transform.localPosition = pd.Key.transform.localPosition.normalized * pd.Value;
                            pd.Key.angularDrag += 1;
                            if (Character.Instance.bzThirdPersonRigid.onGround)
                            {
                                pd.Key.drag += 1;
                                Debug.LogWarningFormat("{0} {1} {2}", pd.Key.name, pd.Key.drag, flickeringTime);
                            }
                            flickered = true;

                            SetVelocity(AverageVelocity);
                            SetAngularVelocity(Vector3.zero);

                            // The yield inside the loop spreads corrections over fixed steps, one
                            // stretched limb per step.
                            yield return null;
                        }
                    }
                    if(flickered && Character.Instance.bzThirdPersonRigid.onGround)
                    {
                        // Adds 0.1 for each pass with a correction while on the ground. Any other
                        // pass resets it to 0, so about 30 consecutive such passes are needed to
                        // reach 3.
                        flickeringTime += 0.1f;
                    }
                    else
                    {
                        flickeringTime = 0;
                    }

                    flickered = false;
                    if (flickeringTime >= 3 && Character.Instance.bzThirdPersonRigid.onGround)
                    {
                        ResetVelocity();
                    }
                }
                yield return null;
            }
        }

        void ResetVelocity()
        {
            SetVelocity(Vector3.zero);
        }

        public void CalculateParentDistances()
        {
            ParentDistances.Clear();
            foreach (Rigidbody rb in rigidbodies)
            {
                // Skips the root's own body and any body whose parent is the root.
                if (base.gameObject != rb.gameObject && base.gameObject != rb.transform.parent.gameObject)
                {
                    ParentDistances.Add(rb, Vector3.Distance(rb.transform.position, rb.transform.parent.position));
                }
            }
        }
        internal void SetVelocity(Vector3 velocity)
        {
            foreach (Rigidbody rb in rigidbodies)
            {
                rb.velocity = velocity;
            }
        }
        internal void SetAngularVelocity(Vector3 velocity)
        {
            foreach (Rigidbody rb in rigidbodies)
            {
                rb.angularVelocity = velocity;
            }
        }
        /// <summary>
        /// Passing true enables the colliders and makes the bodies non-kinematic. Passing false
        /// does the reverse.
        /// </summary>
        public void RagdollSetActive(bool active)
        {
            CollidersSetActive(active);
            RigidbodyesSetKinematic(!active);
        }

        public void RigidbodyesSetKinematic(bool kinematic)
        {
            foreach (var rigidbody in rigidbodies)
            {
                if (rigidbody.gameObject != base.gameObject)
                {
                    rigidbody.isKinematic = kinematic;
                }
            }
        }

        public void CollidersSetActive(bool enable)
        {
            foreach (var collider in colliders)
            {
                if (collider.gameObject != base.gameObject)
                {
                    collider.enabled = enable;
                }
            }
        }

        void Start()
        {
            foreach (Rigidbody rb in rigidbodies)
            {
                rb.angularDrag = 1;
            }
        }

        void OnDrawGizmos()
        {
            foreach (Rigidbody rb in rigidbodies)
            {
                Gizmos.DrawLine(rb.transform.position, rb.transform.position + rb.velocity);             
            }
        }

        internal Vector3 GetMiddlePosition()
        {
            Vector3 position = Vector3.zero;
            float count = 0;
            foreach(Rigidbody rb in rigidbodies)
            {
                position += rb.position;
                count++;               
            }
            // Returns the unweighted mean of the body positions. An empty list divides by zero.
            return position / count;
        }
    }
}
