// Stand-in for DOTween's Ease enum and its easing equations (Robert Penner's standard formulas).
using System;

namespace DG.Tweening
{
    // Numbered as families of In, Out, InOut after Unset and Linear; only the eases the game uses.
    public enum Ease
    {
        Unset,
        Linear,
        InOutSine = 4,
        OutQuad = 6,
        InOutBounce = 31
    }

    internal static class EaseMath
    {
        // Eased position (0..1) for the elapsed fraction t (0..1).
        public static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Unset) ease = DOTween.defaultEaseType;
            if (ease == Ease.Linear) return t;
            int family = ((int)ease - 2) / 3;
            switch (((int)ease - 2) % 3)
            {
                case 0: return In(family, t);
                case 1: return 1f - In(family, 1f - t);
                default: return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
            }
        }

        // The "In" curve of a family (sine, quad, bounce); Out and InOut are its mirror and its two halves.
        private static float In(int family, float t)
        {
            switch (family)
            {
                case 0: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case 1: return t * t;
                default: return 1f - OutBounce(1f - t);
            }
        }

        private static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }
}
