// Stand-in for DOTween's Ease enum and its easing equations (Robert Penner's standard formulas).
using System;

namespace DG.Tweening
{
    // Ordered as families of In, Out, InOut after Unset and Linear.
    public enum Ease
    {
        Unset,
        Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    internal static class EaseMath
    {
        private const float BackOvershoot = 1.70158f;

        // Eased position (0..1, may overshoot) for the elapsed fraction t (0..1).
        public static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Unset) ease = DOTween.defaultEaseType;
            if (ease == Ease.Linear) return t;
            int family = ((int)ease - 2) / 3;
            switch (((int)ease - 2) % 3)
            {
                case 0: return In(family, t, false);
                case 1: return 1f - In(family, 1f - t, false);
                default: return t < 0.5f ? In(family, 2f * t, true) / 2f : 1f - In(family, 2f - 2f * t, true) / 2f;
            }
        }

        // The "In" curve of a family; Out and InOut are its mirror and its two halves.
        private static float In(int family, float t, bool inOut)
        {
            switch (family)
            {
                case 0: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t * t * t * t;
                case 4: return t * t * t * t * t;
                case 5: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case 6: return 1f - (float)Math.Sqrt(1 - t * t);
                case 7:
                    {
                        if (t <= 0f || t >= 1f) return t;
                        float period = inOut ? 0.45f : 0.3f;
                        return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - period / 4) * 2 * Math.PI / period));
                    }
                case 8:
                    {
                        float s = inOut ? BackOvershoot * 1.525f : BackOvershoot;
                        return t * t * ((s + 1) * t - s);
                    }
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
