/*
 * Pooled bomb that Commission arms in the Dropped state with a fuse coroutine. It explodes when
 * the fuse runs out, when it touches an Obstacle or Indestructable, or when it leaves the camera's
 * view. Exploding hides its renderers, spawns an effect, and grows the object from scale 0 to
 * BombExpansionSize. While in the Explosion state, the first obstacle or indestructable it
 * overlaps triggers a single push on the character's ragdoll and switches it to PostExplosion. In
 * PostExplosion, further obstacles are only hidden. The end of the growth tween returns the bomb
 * to the pool.
 */
using System.Collections;
using BombItCore;
using Pooling;
using TimeManagement;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using Utility;

namespace BombIt
{
    public class RobotExplosion : MonoBehaviour, IGenericPoolElement
    {
        /// <summary>
        /// Static, so every bomb shares one upgrade level.
        /// </summary>
        public static int BombLevel = 1;

        private RobotExplosion.EBombState state = EBombState.Idle;

        [SerializeField]
        private Rigidbody rb = null;
        [SerializeField]
        private Vector3 _initialScale;
        [SerializeField]
        private List<MeshRenderer> _renderers = new List<MeshRenderer>();
        private Coroutine _explosionCoroutine;

        private RagdollController ragdollController
        {
            get
            {
                return Character.Instance.ragdollController;
            }
        }

        public float BombLevelAdjust
        {
            get
            {
                // Level 1 gives 1 × 0.1 + 1 = 1.1. Level 0 leaves the multiplier at 1.
                return BombLevel * GameConstants.BombUpgradePerLevel + 1;
            }
        }

        /// <summary>
        /// The fuse counts down with CustomTime.deltaTime, so it follows the game's own time scale
        /// rather than Time.deltaTime.
        /// </summary>
        private IEnumerator ExplodeIn(float bombExplosionTime)
        {
            float timer = bombExplosionTime;
            while (timer > 0)
            {
                timer -= CustomTime.deltaTime;
                yield return null;
            }
            Explosion();
        }

        private void Explosion()
        {
            // A contact explosion ends the fuse, so the bomb explodes once.
            _explosionCoroutine.Stop(this);
            SFX.Explosion();
            state = EBombState.Explosion;
            foreach (var renderer in _renderers)
            {
                renderer.enabled = false;   
            }            
            PoolingExt.AutoPool<ParticleObject>(EffectrsRefference.Instance.RobotExplosion, transform.position);
            // The growth tween starts from zero, so the trigger sweeps outward and OnTriggerStay
            // reaches objects in order of distance.
            transform.localScale = Vector3.zero;
            transform.DOScale(GameConstants.BombExpansionSize, GameConstants.BombExpansionDuration).OnComplete(Decommission);
        }
        /// <summary>
        /// This flag allows one ragdoll push per commission. Commission clears it again.
        /// </summary>
        private bool adjusted = false;
        private void AdjustVelocity()
        {
            // Once the character is Stopped, the blast no longer counts a bounce or pushes the
            // ragdoll.
            if(Character.Instance.State == ECharacterState.Stopped || adjusted)
            {
                return;
            }

            PlayerControl.PlayerProfile.IncreaseBounceCount();

            // After normalizing, only the x part is kept. The sideways push is therefore between
            // -1 and 1 times the push strength, depending on which side the character is on.
            Vector3 dir = Character.Instance.GetTransform().position - transform.position;
            dir.Normalize();
            dir.y = dir.z = 0;

            Vector3 maxVelocity = ragdollController.MaxVelocity;
            // A falling ragdoll has its downward speed flipped into upward speed. For example,
            // with the fastest body at (0, -10, 20), multiplier M, level 1 and power 15, the
            // result is (0, 10, 20) × M × 1.1 + 16.5 × (dx, 1, 1).
            if(maxVelocity.y < 0)
            {
                ragdollController.SetVelocity(new Vector3(ragdollController.MaxVelocity.x, -ragdollController.MaxVelocity.y, ragdollController.MaxVelocity.z) * GameConstants.BombVelocityMultiplier * BombLevelAdjust + GameConstants.BombVelocityPower * BombLevelAdjust * (Vector3.up + Vector3.forward + dir));
            }
            else
            {
                ragdollController.SetVelocity(ragdollController.MaxVelocity * GameConstants.BombVelocityMultiplier * BombLevelAdjust + GameConstants.BombVelocityPower * BombLevelAdjust * (Vector3.up + Vector3.forward + dir));
            }

            adjusted = true;
        }

        void OnTriggerStay(Collider other)
        {
            switch (state)
            {
                case EBombState.Explosion:
                    if (other.gameObject.GetComponent<Obstacle>() != null)
                    {
                        // Only a blast that is still in the Explosion state pushes the character.
                        // Setting PostExplosion makes later overlaps just hide obstacles.
                        state = EBombState.PostExplosion;
                        AdjustVelocity();
                        WorldTileBlock.HideObject(other.gameObject);
                    }

                    if (other.gameObject.GetComponent<Indestructable>() != null)
                    {
                        state = EBombState.PostExplosion;
                        AdjustVelocity();
                    }
                    break;
                case EBombState.PostExplosion:
                    if (other.gameObject.GetComponent<Obstacle>() != null)
                    {
                        WorldTileBlock.HideObject(other.gameObject);
                    }
                    break;
                case EBombState.Dropped:
                    // A dropped bomb explodes on its first contact with either marker component.
                    if (other.gameObject.GetComponent<Obstacle>() != null || other.gameObject.GetComponent<Indestructable>() != null)
                    {
                        Explosion();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A dropped bomb that leaves the camera's view explodes at once, even mid-flight.
        /// </summary>
        void OnBecameInvisible()
        {
            if (state == EBombState.Dropped) Explosion();
        }

        public void SetVelocity(Vector3 velocity)
        {
            rb.velocity = velocity;
        }

        #region IGenericPoolElement
        Transform IGenericPoolElement.transform => this.transform;

        public int PoolRef { get; set; }

        public bool IsAvailable { get; }

        /// <summary>
        /// Commission restores the scale and renderers hidden by the last explosion, and clears any
        /// fuse left from an earlier use before starting a new one.
        /// </summary>
        public void Commission()
        {
            transform.localScale = _initialScale;
            foreach(var renderer in _renderers)
            {
                renderer.enabled = true;
            }
            gameObject.SetActive(true);
            state = EBombState.Dropped;
            rb.isKinematic = false;
            _explosionCoroutine.Stop(this);
            _explosionCoroutine = StartCoroutine(ExplodeIn(GameConstants.BombExplosionTime));
            adjusted = false;
        }
        public void Decommission()
        {
            // This undoes the expanded scale before the object goes back to the pool.
            transform.localScale = _initialScale;
            gameObject.SetActive(false);
            this.ReturnToPool();
        }


        #endregion
        private enum EBombState
        {
            /// <summary>
            /// Idle is the state before the first commission. Triggers do nothing in it.
            /// </summary>
            Idle = 0,
            Dropped = 1,
            Impact = 2,
            Explosion = 3,
            PostExplosion = 4,
        }
    }
}
