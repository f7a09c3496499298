/*
 * One landing zone of the drop mini-game. It loads its reward from game settings under its
 * ZoneDropId key, shows that number in a text field and can flash a white highlight sprite.
 * MiniGameMg1 reads BaseReward from the zone whose BoxCollider2D contains the settled ball.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using RuntimeSettings;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace MiniGame.Scripts
{
    public class ZoneDrop : MonoBehaviour
    {
        [SerializeField] private TMP_Text _pointText;
        public string ZoneDropId;
        [FormerlySerializedAs("BaseReward")] [SerializeField] private long _baseReward;

        public long BaseReward
        {
            get => _baseReward;
            // Setting the reward also rewrites the label, so the displayed number always follows
            // the stored value.
            set
            {
                _baseReward = value;
                _pointText.text = _baseReward.ToString();
            }
        }

        private SpriteRenderer _srWhite;

        [SerializeField] private bool _useCustomTimeForBlinking;
        [SerializeField] private int _blinkCount = 2;
        [SerializeField] private float _timeBetweenBlink = 0.1f;

        void Awake()
        {
            // Requires a second child carrying a SpriteRenderer; index 1 is the second child.
            _srWhite = transform.GetChild(1)
                .GetComponent<SpriteRenderer>(); // ссылка на вторую SpriteRenderer блика у гейма №1
        }

        private void Start()
        {
            UpdateReward();
        }

        private void UpdateReward()
        {
            BaseReward = Settings.GameSettings.GetLong(ZoneDropId);
        }

        public void Blink()
        {
            StartCoroutine(BlinkCor());
        }

        IEnumerator BlinkCor()
        {
            int blinkCount = _blinkCount;
            // The loop runs _blinkCount + 1 times, so the default of 2 gives three flashes.
            while (blinkCount >= 0)
            {
                _srWhite.DOFade(0.9f, _timeBetweenBlink);
                // Without custom timing, the fade-out starts one frame after the fade-in begins,
                // which cuts the rise short.
                if(_useCustomTimeForBlinking) {
                    yield return new WaitForSeconds(_timeBetweenBlink);
                } else {
                    yield return null;
                }
                _srWhite.DOFade(0f, _timeBetweenBlink);
                blinkCount--;
                // There is no wait after the last fade-out, so the coroutine ends once the final
                // fade begins.
                if (blinkCount >= 0) {
                    yield return new WaitForSeconds(_timeBetweenBlink);
                }
            }
        }
    }
}
