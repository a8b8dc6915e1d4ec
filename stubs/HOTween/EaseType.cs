// Stand-in for Holoville.HOTween.EaseType (HOTween): the ease kinds, in HOTween's order, with their curves.
using System;

namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseInSine,
        EaseOutSine,
        EaseInOutSine,
        EaseInQuad,
        EaseOutQuad,
        EaseInOutQuad,
        EaseInCubic,
        EaseOutCubic,
        EaseInOutCubic,
        EaseInQuart,
        EaseOutQuart,
        EaseInOutQuart,
        EaseInQuint,
        EaseOutQuint,
        EaseInOutQuint,
        EaseInExpo,
        EaseOutExpo,
        EaseInOutExpo,
        EaseInCirc,
        EaseOutCirc,
        EaseInOutCirc,
        EaseInElastic,
        EaseOutElastic,
        EaseInOutElastic,
        EaseInBack,
        EaseOutBack,
        EaseInOutBack,
        EaseInBounce,
        EaseOutBounce,
        EaseInOutBounce,
        AnimationCurve
    }

    // Penner's easing curves over normalised time: t in [0, 1] gives the eased fraction (0 at t=0, 1 at t=1).
    internal static class Easing
    {
        const double BackOvershoot = 1.70158;
        const double ElasticPeriod = 0.3;

        public static double Evaluate(EaseType ease, double t)
        {
            switch (ease)
            {
                case EaseType.EaseInSine: return 1 - Math.Cos(t * Math.PI / 2);
                case EaseType.EaseOutSine: return Math.Sin(t * Math.PI / 2);
                case EaseType.EaseInOutSine: return -0.5 * (Math.Cos(Math.PI * t) - 1);
                case EaseType.EaseInQuad: return Power(t, 2);
                case EaseType.EaseOutQuad: return 1 - Power(1 - t, 2);
                case EaseType.EaseInOutQuad: return InOut(t, 2);
                case EaseType.EaseInCubic: return Power(t, 3);
                case EaseType.EaseOutCubic: return 1 - Power(1 - t, 3);
                case EaseType.EaseInOutCubic: return InOut(t, 3);
                case EaseType.EaseInQuart: return Power(t, 4);
                case EaseType.EaseOutQuart: return 1 - Power(1 - t, 4);
                case EaseType.EaseInOutQuart: return InOut(t, 4);
                case EaseType.EaseInQuint: return Power(t, 5);
                case EaseType.EaseOutQuint: return 1 - Power(1 - t, 5);
                case EaseType.EaseInOutQuint: return InOut(t, 5);
                case EaseType.EaseInExpo: return t <= 0 ? 0 : Math.Pow(2, 10 * (t - 1));
                case EaseType.EaseOutExpo: return t >= 1 ? 1 : 1 - Math.Pow(2, -10 * t);
                case EaseType.EaseInOutExpo:
                    if (t <= 0) return 0;
                    if (t >= 1) return 1;
                    return t < 0.5 ? 0.5 * Math.Pow(2, 20 * t - 10) : 1 - 0.5 * Math.Pow(2, -20 * t + 10);
                case EaseType.EaseInCirc: return 1 - Math.Sqrt(1 - t * t);
                case EaseType.EaseOutCirc: return Math.Sqrt(1 - (t - 1) * (t - 1));
                case EaseType.EaseInOutCirc:
                    return t < 0.5
                        ? 0.5 * (1 - Math.Sqrt(1 - 4 * t * t))
                        : 0.5 * (Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1);
                case EaseType.EaseInElastic: return ElasticIn(t, ElasticPeriod);
                case EaseType.EaseOutElastic: return 1 - ElasticIn(1 - t, ElasticPeriod);
                case EaseType.EaseInOutElastic:
                    // The in-out form stretches the period by half, as in Penner's equations.
                    return t < 0.5
                        ? 0.5 * ElasticIn(2 * t, ElasticPeriod * 1.5)
                        : 1 - 0.5 * ElasticIn(2 - 2 * t, ElasticPeriod * 1.5);
                case EaseType.EaseInBack: return BackIn(t, BackOvershoot);
                case EaseType.EaseOutBack: return 1 - BackIn(1 - t, BackOvershoot);
                case EaseType.EaseInOutBack:
                    return t < 0.5
                        ? 0.5 * BackIn(2 * t, BackOvershoot * 1.525)
                        : 1 - 0.5 * BackIn(2 - 2 * t, BackOvershoot * 1.525);
                case EaseType.EaseInBounce: return 1 - BounceOut(1 - t);
                case EaseType.EaseOutBounce: return BounceOut(t);
                case EaseType.EaseInOutBounce:
                    return t < 0.5 ? 0.5 * (1 - BounceOut(1 - 2 * t)) : 0.5 * BounceOut(2 * t - 1) + 0.5;
                // Linear, AnimationCurve and any other value give t unchanged here; HOTween's
                // AnimationCurve ease follows the tween's own curve instead.
                default: return t;
            }
        }

        static double Power(double t, int n)
        {
            double r = 1;
            for (int i = 0; i < n; i++) r *= t;
            return r;
        }

        static double InOut(double t, int n)
        {
            return t < 0.5 ? 0.5 * Power(2 * t, n) : 1 - 0.5 * Power(2 - 2 * t, n);
        }

        static double ElasticIn(double t, double period)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            double shift = period / 4;
            return -Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - shift) * 2 * Math.PI / period);
        }

        static double BackIn(double t, double s)
        {
            return t * t * ((s + 1) * t - s);
        }

        static double BounceOut(double t)
        {
            const double k = 7.5625;
            if (t < 1 / 2.75) return k * t * t;
            if (t < 2 / 2.75) { t -= 1.5 / 2.75; return k * t * t + 0.75; }
            if (t < 2.5 / 2.75) { t -= 2.25 / 2.75; return k * t * t + 0.9375; }
            t -= 2.625 / 2.75;
            return k * t * t + 0.984375;
        }
    }
}
