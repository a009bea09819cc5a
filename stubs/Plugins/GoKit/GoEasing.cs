// Stands in for GoKit's easing functions: maps a tween's progress (0..1) to the eased factor.
using System;

/// <summary>
/// Maps progress from 0 to 1 to an eased factor using closed formulas. Types with no case, such as
/// Linear and easeLinearTween, return progress unchanged.
/// </summary>
internal static class GoEasing
{
    const float Back = 1.70158f;

    public static float Ease(GoEaseType type, float t)
    {
        float u = t - 1f;
        switch (type)
        {
            case GoEaseType.SineIn: return 1f - (float)Math.Cos(t * Math.PI / 2);
            case GoEaseType.SineOut: return (float)Math.Sin(t * Math.PI / 2);
            case GoEaseType.CubicIn: return t * t * t;
            case GoEaseType.CubicOut: return u * u * u + 1f;
            case GoEaseType.QuartIn: return t * t * t * t;
            case GoEaseType.QuarticEaseOut: return 1f - u * u * u * u;
            case GoEaseType.QuintOut: return u * u * u * u * u + 1f;
            case GoEaseType.ExpoIn: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * u);
            case GoEaseType.ExpoOut: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            case GoEaseType.BackIn: return t * t * ((Back + 1f) * t - Back);
            case GoEaseType.BackOut:
            case GoEaseType.EaseOutBack: return u * u * ((Back + 1f) * u + Back) + 1f;
            case GoEaseType.EaseInOutBack:
                float s = Back * 1.525f, v = t * 2f;
                if (v < 1f) return 0.5f * v * v * ((s + 1f) * v - s);
                v -= 2f;
                return 0.5f * (v * v * ((s + 1f) * v + s) + 2f);
            case GoEaseType.easeOutCirc: return (float)Math.Sqrt(1f - u * u);
            case GoEaseType.Punch:
                if (t <= 0f || t >= 1f) return 0f;
                return (float)(Math.Pow(2, -10 * t) * Math.Sin(t * 2 * Math.PI / 0.3));
        }
        return t;
    }
}
