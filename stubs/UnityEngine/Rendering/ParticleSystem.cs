// Stand-in for Unity's ParticleSystem: no particles; it "plays" for its duration on the engine clock
// (scaled time), or until stopped when it loops, so code that waits for an effect sees it finish.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        // Settings as Unity groups them; the struct writes through to its system, as in Unity.
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public float duration
            {
                get => _system._duration;
                set => _system._duration = value;
            }

            public bool loop
            {
                get => _system._loop;
                set => _system._loop = value;
            }
        }

        // Unity's defaults for a new system.
        private float _duration = 5f;
        private bool _loop = true;
        private bool _playOnAwake = true;

        [NonSerialized] private bool _playing;
        [NonSerialized] private float _startTime;

        public MainModule main => new MainModule(this);

        public bool isPlaying => _playing && (_loop || Time.time - _startTime < _duration);

        // Unity starts a play-on-awake system whenever its object becomes active.
        private void OnEnable()
        {
            if (_playOnAwake)
            {
                Play(false);
            }
        }

        private void OnDisable()
        {
            _playing = false;
        }

        public void Play(bool withChildren = true)
        {
            foreach (var system in Systems(withChildren))
            {
                system._playing = true;
                system._startTime = Time.time;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var system in Systems(withChildren))
            {
                system._playing = false;
            }
        }

        private ParticleSystem[] Systems(bool withChildren) =>
            withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
