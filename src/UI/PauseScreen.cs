/*
 * Pauses gameplay behind an overlay when the app loses focus or is paused, and resumes it with a
 * ready-then-go countdown when the app returns. Pause sets the static IsPaused flag, sets the
 * custom local time scale to 0, stops any running countdown and shows the overlay with no text. On
 * return, DelayedUnPause shows the ready text for _pauseTimer seconds, then the go text for
 * _goTimeout seconds; Hide then restores time scale 1 and clears IsPaused. The focus and pause
 * callbacks share the same logic, and CanUsePauseScreen gates only the pausing side.
 */
using System.Collections;
using System.Collections.Generic;
using BombIt;
using UnityEngine;
using Utility;
using ECharacterState = BombIt.ECharacterState;

namespace UI
{
    public class PauseScreen : MonoBehaviour
    {
        [SerializeField] private GameObject _root;
        [SerializeField] private GameObject _readyText;
        [SerializeField] private GameObject _goText;
        [SerializeField] private float _pauseTimer = 1f;
        [SerializeField] private float _showReadyTextAtTime = 1f;
        [SerializeField] private float _goTimeout = 0.5f;

        /// <summary>
        /// This handle holds the running countdown. It is stopped before each new pause and before
        /// each new countdown starts.
        /// </summary>
        private Coroutine _unPauseCoroutine;

        /// <summary>
        /// This holds the seconds left in the current countdown phase, and both phases reuse it.
        /// </summary>
        private float _currentTimer;

        public static bool IsPaused { get; private set; }

        private void Awake()
        {
            _root.SetActive(false);
        }

        private void Pause()
        {
            IsPaused = true;
            // Only the custom local scale is set to 0 here; Unity's Time.timeScale is not changed
            // in this file.
            TimeManagement.CustomTime.LocalTimeScale = 0;
            _unPauseCoroutine.Stop(this);
            // The timer is reset so the next countdown starts with a full ready phase (1 s by
            // default).
            _currentTimer = _pauseTimer;
            DisableText();
            Show();
        }

        private IEnumerator DelayedUnPause()
        {
            SwitchToReady();
            // In the ready phase, with _pauseTimer at 1 and frames of about 0.016 s, the loop runs
            // for about 63 frames.
            while (_currentTimer > 0f)
            {
                _currentTimer -= Time.deltaTime;
                yield return null;
            }
            
            SwitchToGoText();
            // The go phase reuses the same timer with _goTimeout, which is 0.5 s by default.
            _currentTimer = _goTimeout;
            while (_currentTimer > 0f)
            {
                _currentTimer -= Time.deltaTime;
                yield return null;
            }
            
            // Hide ends the pause; a focus loss before this point goes through Pause and starts
            // over.
            Hide();
        }

        private void DisableText()
        {
            _goText.SetActive(false);
            _readyText.SetActive(false);
        }

        private void SwitchToGoText()
        {
            _goText.SetActive(true);
            _readyText.SetActive(false);
        }

        private void SwitchToReady()
        {
            _readyText.SetActive(true);
            _goText.SetActive(false);
        }

        private void Show()
        {
            _root.SetActive(true);
        }

        private void Hide()
        {
            DisableText();
            _root.SetActive(false);
            // The local scale is set to 1, not to whatever value it had before the pause.
            TimeManagement.CustomTime.LocalTimeScale = 1;
            IsPaused = false;
        }

        /// <summary>
        /// The pause screen is skipped with no character, during the tutorial, and while the
        /// character is waiting for start, stopped, complete or reskinning.
        /// </summary>
        private bool CanUsePauseScreen()
        {
            var character = Character.Instance;
            if (character == null) return false;
            if (Tutorial.TutorialManager.Instance.Running) return false;
            if (character.State == ECharacterState.Idle) return false;
            if (character.State == ECharacterState.Stopped) return false;
            if (character.State == ECharacterState.Complete) return false;
            if (character.State == ECharacterState.Reskin) return false;
            return true;
        }

        /// <summary>
        /// Focus and pause callbacks can both arrive for one switch; the IsPaused check makes the
        /// second call do nothing, while a loss during "ready" or "go" pauses again.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
            {
                if (!CanUsePauseScreen()) return;
                
                // The game pauses again if it is not yet paused, or if a countdown is showing
                // ready or go. A pause that is already waiting with no text is left alone.
                if (!IsPaused || _readyText.activeSelf || _goText.activeSelf)
                {
                    Pause();
                }
            }
            else
            {
                if (IsPaused)
                {
                    _unPauseCoroutine.Stop(this);
                    // The new countdown's first phase runs on whatever _currentTimer holds; after
                    // a Pause that is the full _pauseTimer.
                    _unPauseCoroutine = StartCoroutine(DelayedUnPause());
                }
            }
        }

        private void OnApplicationPause(bool pauseState)
        {
            if (pauseState)
            {
                if (!CanUsePauseScreen()) return;

                // This follows the same rule as the focus handler: it pauses again unless a pause
                // with no text is already waiting.
                if (!IsPaused || _readyText.activeSelf || _goText.activeSelf)
                {
                    Pause();
                }
            }
            else
            {
                if (IsPaused)
                {
                    _unPauseCoroutine.Stop(this);
                    _unPauseCoroutine = StartCoroutine(DelayedUnPause());
                }
            }
        }
    }
}
