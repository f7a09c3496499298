/*
 * Adds a game-level time scale on top of Unity's. It provides scaled delta times, a game clock
 * that advances by them, gravity scaled by the local factor, and manual physics stepping that
 * halts while the factor is 0 or below. Init runs automatically at load and starts two endless
 * micro-coroutines on the UniRx main-thread dispatcher, one per frame and one per fixed step.
 */
using System.Collections;
using SignalsFramework;
using UniRx;
using UnityEngine;


namespace TimeManagement
{
    public static class CustomTime
    {
        public static readonly Signal<bool> PauseStateChanged = new Signal<bool>();
        private static float _localTimeScale = 1f;

        private static float _totalTime;
        private static Vector3 _initialGravity;


        public static float LocalTimeScale
        {
            get => _localTimeScale;
            set
            {
                _localTimeScale = value;
                // Fires on every assignment, even when the paused state stays the same; the
                // payload is true when the scale is 0 or below.
                PauseStateChanged.Fire((_localTimeScale <= 0f));
            }
        }

        /// <summary>
        /// Example: LocalTimeScale 0.5 with Time.timeScale 1 gives 0.5, and a 60 fps deltaTime of
        /// about 0.0167 becomes about 0.0083.
        /// </summary>
        public static float timeScale => LocalTimeScale * Time.timeScale;
        public static float deltaTime => LocalTimeScale * Time.deltaTime;
        public static float fixedDeltaTime => LocalTimeScale * Time.fixedDeltaTime;
        /// <summary>
        /// Grows only by the locally scaled delta, so it stops while the local scale is 0.
        /// </summary>
        public static float time => _totalTime;

        [RuntimeInitializeOnLoadMethod]
        public static void Init()
        {
            // Captured once, so scaling always starts from the original gravity instead of
            // compounding each frame.
            _initialGravity = Physics.gravity;
            MainThreadDispatcher.StartUpdateMicroCoroutine(UpdateCoroutine());
            MainThreadDispatcher.StartFixedUpdateMicroCoroutine(FixedUpdateCoroutine());
        }

        private static IEnumerator UpdateCoroutine()
        {
            while (true)
            {
                Physics.gravity = _initialGravity * LocalTimeScale;
                _totalTime += deltaTime;
                yield return null;
            }
        }

        private static IEnumerator FixedUpdateCoroutine()
        {
            while (true)
            {
                if (LocalTimeScale > 0f)
                {
                    // Steps by the unscaled fixed delta, so the local scale only turns stepping on
                    // or off; at 0.5 physics still steps fully, while the update loop halves
                    // gravity.
                    Physics.Simulate(Time.fixedDeltaTime);
                }

                yield return null;
            }
        }
    }
}
