// Stand-in for DOTween's static DOTween class: generic tweens, shakes, sequences, and the hidden
// runner that advances every tween once per engine frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public static class DOTween
    {
        // DOTween's default ease for tweeners.
        public static Ease defaultEaseType = Ease.OutQuad;

        private static TweenRunner _runner;

        // The runner is made lazily, and again after the engine destroyed it.
        internal static void Register(Tween t)
        {
            if (_runner == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<TweenRunner>();
            }
            _runner.Tweens.Add(t);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            var start = Vector3.zero;
            return Make(duration, () => start = getter(), p => setter(Vector3.LerpUnclamped(start, endValue, p)));
        }

        // Moves the value through random offsets of the given strength around its start (fading
        // to nothing if fadeOut) and back to the start; vibrato is the number of shakes a second.
        public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength = 3f,
            int vibrato = 10, float randomness = 90f, bool ignoreZAxis = true, bool fadeOut = true)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[n + 1];
            var dir = ignoreZAxis ? (Vector3)Random.insideUnitCircle.normalized : Random.onUnitSphere;
            if (dir == Vector3.zero) dir = Vector3.right;
            for (int i = 1; i < n; i++)
            {
                var axis = ignoreZAxis ? Vector3.forward : Random.onUnitSphere;
                dir = Quaternion.AngleAxis(Random.Range(-randomness, randomness), axis) * -dir;
                points[i] = dir.normalized * (strength * (fadeOut ? (float)(n - i) / n : 1f));
            }
            var start = Vector3.zero;
            var t = Make(duration, () => start = getter(), p => setter(start + PathAt(points, p)));
            t.ease = Ease.Linear;
            return t;
        }

        public static Sequence Sequence() => new Sequence();

        internal static Tweener Make(float duration, Action startup, Action<float> apply)
        {
            var t = new Tweener(duration) { startup = startup, apply = apply };
            // A zero-duration tween takes its end value at once; it completes on the next update.
            if (duration <= 0f)
            {
                startup();
                apply(1f);
            }
            return t;
        }

        // Point on a path of equally timed straight segments, at position p (0..1).
        internal static Vector3 PathAt(Vector3[] points, float p)
        {
            float f = Mathf.Clamp01(p) * (points.Length - 1);
            int i = Math.Min((int)f, points.Length - 2);
            return Vector3.LerpUnclamped(points[i], points[i + 1], f - i);
        }
    }

    // Advances the root tweens each Update, by scaled or (after SetUpdate(true)) unscaled time.
    public class TweenRunner : MonoBehaviour
    {
        [NonSerialized] internal List<Tween> Tweens = new List<Tween>();

        private void Update()
        {
            foreach (var t in Tweens.ToArray())
            {
                if (t.active && t.parent == null && t.playing)
                    t.Goto(t.elapsed + (t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime));
            }
            Tweens.RemoveAll(t => !t.active || t.parent != null);
        }
    }
}
