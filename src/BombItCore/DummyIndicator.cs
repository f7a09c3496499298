/*
 * Each fixed-update step, the arrow is rolled about Z by GameConstants.OtherZoneSizeDeg times
 * Character.deltaX until this.IsActive() returns false.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

using EditorExtensions.Attributes;
using UniRx;
using Utility;
using BombIt;

namespace BombItCore
{
    public class DummyIndicator : MonoBehaviour
    {
        [FormerlySerializedAs("Arrow")]
        [SerializeField] Image _arrow;

        [SerializeField, AutoCalc(true)] Transform _arrowTrm;

        void OnEnable()
        {
            // Starts a new loop on every enable, since the previous one ends when the component
            // stops being active.
            MainThreadDispatcher.StartFixedUpdateMicroCoroutine(FixedUpdateCoroutine());
        }

        IEnumerator FixedUpdateCoroutine()
        {
            while (this.IsActive())
            {
                _arrowTrm.localEulerAngles = new Vector3(0, 0, GameConstants.OtherZoneSizeDeg * Character.deltaX);
                yield return null;
            }
        }
    }
}
