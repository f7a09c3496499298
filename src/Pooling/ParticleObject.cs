using System.Collections;
using UnityEngine;

namespace Pooling
{
    /// <summary>
    /// A pooled effect: commissioning plays its particle systems, and it returns itself to its
    /// pool once none of them is playing (a looping one plays until stopped).
    /// </summary>
    public class ParticleObject : MonoBehaviour, IGenericPoolElement
    {
        public int PoolRef { get; set; }

        public bool IsAvailable => !gameObject.activeSelf;

        Transform IGenericPoolElement.transform => transform;

        public void Commission()
        {
            gameObject.SetActive(true);
            var systems = GetComponentsInChildren<ParticleSystem>();
            foreach (var system in systems)
            {
                system.Play(false);
            }

            StartCoroutine(ReturnWhenFinished(systems));
        }

        private IEnumerator ReturnWhenFinished(ParticleSystem[] systems)
        {
            yield return null;
            while (System.Array.Exists(systems, s => s != null && s.isPlaying))
            {
                yield return null;
            }

            Decommission();
        }

        public void Decommission()
        {
            StopAllCoroutines();
            gameObject.SetActive(false);
            this.ReturnToPool();
        }
    }
}
