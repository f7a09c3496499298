// Stand-in for UnityEngine.Time: a simulated clock that the engine loop advances by a fixed step
// each frame, so runs are repeatable.
namespace UnityEngine
{
    public static class Time
    {
        private static float _timeScale = 1f;
        private static float _deltaTime;
        private static float _unscaledDeltaTime;
        private static float _fixedAccumulator;
        private static bool _inFixedStep;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        private const float maximumDeltaTime = 0.3333333f;

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = Mathf.Max(0f, value);
        }

        /// <summary>Scaled frame time; inside FixedUpdate it is the fixed step, as in Unity.</summary>
        public static float deltaTime => _inFixedStep ? fixedDeltaTime : _deltaTime;

        public static float unscaledDeltaTime => _unscaledDeltaTime;

        public static float time => _inFixedStep ? fixedTime : frameTime;

        public static float fixedTime { get; private set; }

        public static float realtimeSinceStartup { get; private set; }

        public static int frameCount { get; private set; }

        private static float frameTime;

        internal static void ResetClock()
        {
            _timeScale = 1f;
            _deltaTime = _unscaledDeltaTime = _fixedAccumulator = 0f;
            _inFixedStep = false;
            fixedDeltaTime = 0.02f;
            fixedTime = realtimeSinceStartup = frameTime = 0f;
            frameCount = 0;
        }

        internal static void BeginFrame(float step)
        {
            frameCount++;
            _unscaledDeltaTime = step;
            _deltaTime = Mathf.Min(step, maximumDeltaTime) * _timeScale;
            realtimeSinceStartup += step;
            frameTime += _deltaTime;
            _fixedAccumulator += _deltaTime;
        }

        /// <summary>Starts the next fixed step if the scaled time owes one.</summary>
        internal static bool TakeFixedStep()
        {
            if (_fixedAccumulator < fixedDeltaTime - 1e-6f || fixedDeltaTime <= 0f) return false;
            _fixedAccumulator -= fixedDeltaTime;
            fixedTime += fixedDeltaTime;
            _inFixedStep = true;
            return true;
        }

        internal static void EndFixedStep() => _inFixedStep = false;
    }
}
