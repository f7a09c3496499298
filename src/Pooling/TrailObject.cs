using System.Collections;
using UniRx;
using UnityEngine;

namespace Pooling
{
    /// <summary>
    /// A pooled trail following the bone it is parented to. RemoveTrailDelayed lets it go after a
    /// delay: it stops following, stays in the world while its tail fades, then returns to the pool.
    /// </summary>
    public class TrailObject : MonoBehaviour, IGenericPoolElement
    {
        // Bumped on every commission and return, so a pending removal of an earlier use is dropped.
        [System.NonSerialized] private int _use;

        public int PoolRef { get; set; }

        public bool IsAvailable => !gameObject.activeSelf;

        Transform IGenericPoolElement.transform => transform;

        public void Commission()
        {
            _use++;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// After delay seconds the trail is detached; fadeTime seconds later it is decommissioned.
        /// Runs on the dispatcher, since the bone the trail hangs from may be switched off.
        /// </summary>
        public void RemoveTrailDelayed(float delay, float fadeTime)
        {
            MainThreadDispatcher.StartCoroutine(RemoveRoutine(_use, delay, fadeTime));
        }

        private IEnumerator RemoveRoutine(int use, float delay, float fadeTime)
        {
            yield return new WaitForSeconds(delay);
            if (this == null || use != _use)
            {
                yield break;
            }

            transform.SetParent(null, true);
            yield return new WaitForSeconds(fadeTime);
            if (this != null && use == _use)
            {
                Decommission();
            }
        }

        public void Decommission()
        {
            _use++;
            gameObject.SetActive(false);
            this.ReturnToPool();
        }
    }
}
