// Stand-in for DOTween's shortcut extensions: the DO... methods the game calls on Transform,
// RectTransform, Graphic, CanvasGroup and SpriteRenderer. Each tween targets its component.
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// DOTween's DOMove also takes an optional snapping flag; this stub has none and never
        /// rounds values.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Vec(target, duration, () => target.position, v => target.position = v, endValue);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            Axis(target, duration, () => target.position, v => target.position = v, 1, endValue);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            Vec(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            Axis(target, duration, () => target.localPosition, v => target.localPosition = v, 0, endValue);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vec(target, duration, () => target.localScale, v => target.localScale = v, endValue);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(Vector3.one * endValue, duration);

        // Turns to the given euler angles (world) the shortest way.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            var end = Quaternion.Euler(endValue);
            return Rot(target, duration, () => end);
        }

        // Turns to look at the given world point, as seen from where the tween starts.
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration) =>
            Rot(target, duration, () =>
            {
                var dir = towards - target.position;
                // DOTween's DOLookAt also takes an axis constraint and an up vector; this stub
                // always uses Vector3.up and no constraint.
                return dir == Vector3.zero ? target.rotation : Quaternion.LookRotation(dir, Vector3.up);
            });

        // Swings the scale towards start + punch and back, vibrato swings a second, each smaller;
        // elasticity (0..1) is how far the back swings go past the start. Ends at the start.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
            {
                float amp = (float)(n - i + 1) / n;
                points[i] = i % 2 == 1 ? punch * amp : -punch * (amp * Mathf.Clamp01(elasticity));
            }
            var start = Vector3.zero;
            var t = DOTween.Make(duration, () => start = target.localScale,
                p => target.localScale = start + DOTween.PathAt(points, p));
            t.target = target;
            return t;
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            Vec(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            Axis(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, 1, endValue);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            Alpha(target, duration, () => target.color, c => target.color = c, endValue);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Alpha(target, duration, () => target.color, c => target.color = c, endValue);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Float(target, duration, () => target.alpha, a => target.alpha = a, endValue);

        private static Tweener Float(Object target, float duration, Func<float> get, Action<float> set, float end)
        {
            float start = 0f;
            var t = DOTween.Make(duration, () => start = get(), p => set(Mathf.LerpUnclamped(start, end, p)));
            t.target = target;
            return t;
        }

        // One coordinate of a vector value; the others stay as they are at each step.
        private static Tweener Axis(Object target, float duration, Func<Vector3> get, Action<Vector3> set, int axis, float end) =>
            Float(target, duration, () => get()[axis], f =>
            {
                var v = get();
                v[axis] = f;
                set(v);
            }, end);

        private static Tweener Alpha(Object target, float duration, Func<Color> get, Action<Color> set, float end) =>
            Float(target, duration, () => get().a, a =>
            {
                var c = get();
                c.a = a;
                set(c);
            }, end);

        private static Tweener Vec(Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            var start = Vector3.zero;
            var t = DOTween.Make(duration, () => start = get(), p => set(Vector3.LerpUnclamped(start, end, p)));
            t.target = target;
            return t;
        }

        // Rotation from the one at start-up to the one endAtStart gives at start-up.
        private static Tweener Rot(Transform target, float duration, Func<Quaternion> endAtStart)
        {
            Quaternion start = Quaternion.identity, end = Quaternion.identity;
            var t = DOTween.Make(duration, () =>
            {
                start = target.rotation;
                end = endAtStart();
            }, p => target.rotation = Quaternion.SlerpUnclamped(start, end, p));
            t.target = target;
            return t;
        }
    }
}
