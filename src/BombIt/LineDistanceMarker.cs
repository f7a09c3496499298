/*
 * Shows a distance marker: a line renderer plus a tablet that displays the whole-number part of a
 * position's z. The first instance to wake becomes the shared static one. Set moves that shared
 * instance to a position with a bouncing tween, or, for a new high score, moves a clone that the
 * next RewardPopup.Reset destroys. Set then runs ShowRoutine to fill in the text and slide the
 * tablet to its offset. SetWithooutAnimation places the shared instance immediately. Every static
 * method dereferences _instance, so some instance's Awake must run first.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace BombIt
{
    public class LineDistanceMarker : MonoBehaviour
    {
        [SerializeField]
        Text newHighScoreText;
        [SerializeField]
        Text valueText;
        [SerializeField]
        Image tablet;
        [SerializeField]
        Vector3 offset;
        [SerializeField]
        Sprite newBestSprite;
        [SerializeField]
        Texture defaultTexture;
        [SerializeField]
        Texture newBestTexture;


        static LineDistanceMarker _instance;

        void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
            // This runs on every instance, including clones made by Set, but always acts on the
            // shared instance. A clone's Awake therefore hides the shared marker and disables its
            // line again.
            _instance.tablet.transform.parent.position = offset;
            _instance.tablet.transform.parent.gameObject.SetActive(false);
            _instance.GetComponent<LineRenderer>().enabled = false;
        }

        public static void Set(Vector3 pos, bool newHighScore = false)
        {
            if (newHighScore)
            {
                // A new high score gets its own clone, so the earlier marker stays where it is.
                // AddTo ties the Reset subscription to the clone's lifetime.
                var go = Instantiate(_instance.gameObject);
                var marker = go.GetComponent<LineDistanceMarker>();
                UI.RewardPopup.Reset.Subscribe(x => Destroy(go)).AddTo(marker);
                marker.GetComponent<LineRenderer>().enabled = true;
                marker.tablet.transform.parent.gameObject.SetActive(true);
                if (newHighScore)
                {
                    marker.GetComponent<LineRenderer>().material.mainTexture = marker.newBestTexture;
                    SFX.RecordAppear();
                }
                else
                {
                    marker.GetComponent<LineRenderer>().material.mainTexture = marker.defaultTexture;
                    SFX.ResultAppear();
                }
                marker.transform.DOMove(pos, 0.5f).SetEase(Ease.InOutBounce);
                // The coroutine runs on the clone, so it stops if the clone is destroyed. It runs
                // alongside the 0.5 s DOMove.
                marker.StartCoroutine(marker.ShowRoutine(pos.z, newHighScore));
                return;
            }
            _instance.GetComponent<LineRenderer>().enabled = true;
            _instance.tablet.transform.parent.gameObject.SetActive(true);
            if (newHighScore)
            {
                _instance.GetComponent<LineRenderer>().material.mainTexture = _instance.newBestTexture;
                SFX.RecordAppear();
            }
            else
            {
                _instance.GetComponent<LineRenderer>().material.mainTexture = _instance.defaultTexture;
                SFX.ResultAppear();
            }
            _instance.transform.DOMove(pos, 0.5f).SetEase(Ease.InOutBounce);
            _instance.StartCoroutine(_instance.ShowRoutine(pos.z, newHighScore));
        }

        /// <summary>
        /// The cast truncates the distance toward zero, so 12.9 shows "12". The high-score sprite
        /// always comes from the shared instance's field. The tablet slides to its local offset
        /// over 1 s with a bounce ease.
        /// </summary>
        public IEnumerator ShowRoutine(float distance, bool newHighScore = false)
        {
            if (newHighScore)
            {
                newHighScoreText.gameObject.SetActive(true);
                tablet.overrideSprite = _instance.newBestSprite;
            }
            valueText.text = ((int)distance).ToString() ;            
            yield return tablet.transform.parent.DOLocalMove(offset, 1f).SetEase(Ease.InOutBounce).WaitForCompletion();
        }

        internal static void SetWithooutAnimation(Vector3 pos)
        {
            _instance.GetComponent<LineRenderer>().enabled = true;
            _instance.tablet.transform.parent.gameObject.SetActive(true);
            _instance.GetComponent<LineRenderer>().material.mainTexture = _instance.defaultTexture;
            _instance.transform.position = pos;
            _instance.valueText.text = ((int)pos.z).ToString();
            // A zero-duration tween snaps the tablet to its local offset right away.
            _instance.tablet.transform.parent.DOLocalMove(_instance.offset, 0);
        }
    }
}
