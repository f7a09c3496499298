// Stand-in for DOTween's Tween, Tweener and Sequence: a tween moves its value over its duration
// with its ease, driven by the hidden runner (or by the sequence that holds it).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public TweenCallback onStart;
        public TweenCallback onComplete;

        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.Unset;
        internal AnimationCurve easeCurve;
        internal bool unscaled;
        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal bool complete;
        internal object target;
        internal Sequence parent;

        // A tween whose target object was destroyed stops (safe mode).
        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        // Moves the tween to the given time of its own (clamped to its duration).
        internal void Goto(float time)
        {
            if (!active || complete) return;
            if (TargetGone)
            {
                if (parent == null) active = false;
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
                if (!active) return;
            }
            // Float frame steps add up just short of the duration: a hair's difference counts as the end.
            elapsed = duration - time < 1e-4f ? duration : time;
            Apply(elapsed);
            if (elapsed < duration) return;
            complete = true;
            onComplete?.Invoke();
            if (parent == null) active = false;
        }

        internal float EasedPosition(float time)
        {
            float t = duration > 0f ? time / duration : 1f;
            if (easeCurve != null)
                return easeCurve.length == 0 ? 0f : easeCurve.Evaluate(t * easeCurve[easeCurve.length - 1].time);
            return EaseMath.Evaluate(ease, t);
        }

        internal virtual void Startup() { }

        internal abstract void Apply(float time);

        internal virtual void DoKill()
        {
            active = false;
        }
    }

    // A tween of one value from its value at start-up to an end value.
    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;

        internal Tweener(float duration)
        {
            this.duration = duration;
            DOTween.Register(this);
        }

        internal override void Startup() => startup?.Invoke();

        internal override void Apply(float time) => apply(EasedPosition(time));
    }

    // Tweens placed on a timeline and played as one; its own time is linear.
    public class Sequence : Tween
    {
        private readonly System.Collections.Generic.List<Tween> _children = new System.Collections.Generic.List<Tween>();
        private readonly System.Collections.Generic.List<float> _starts = new System.Collections.Generic.List<float>();
        private float _lastInsert;

        internal Sequence()
        {
            ease = Ease.Linear;
            DOTween.Register(this);
        }

        internal void Insert(float at, Tween t)
        {
            t.parent = this;
            _children.Add(t);
            _starts.Add(at);
            _lastInsert = at;
            duration = Math.Max(duration, at + t.duration);
        }

        internal void AddInterval(float interval)
        {
            _lastInsert = duration;
            duration += interval;
        }

        internal float LastInsert => _lastInsert;

        internal override void Apply(float time)
        {
            float t = EasedPosition(time) * duration;
            for (int i = 0; i < _children.Count && active; i++)
            {
                if (t >= _starts[i]) _children[i].Goto(t - _starts[i]);
            }
        }

        internal override void DoKill()
        {
            base.DoKill();
            foreach (var c in _children) c.DoKill();
        }
    }
}
