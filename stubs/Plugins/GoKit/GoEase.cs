// Stand-in for GoKit's easing functions: maps a GoEaseType and a 0..1 time to progress.
using System;

/// <summary>
/// Linear returns t; every other type splits its enum index minus one into a family (divide by 3)
/// and a variant (remainder). For example, QuadOut is 5, giving family 1 and variant 1, so the
/// result is 1 - (1 - t)².
/// </summary>
internal static class GoEase
{
    public static float Evaluate(GoEaseType type, float t)
    {
        if (type == GoEaseType.Linear)
        {
            return t;
        }
        int family = ((int)type - 1) / 3;
        switch (((int)type - 1) % 3)
        {
            case 0: return In(family, t);
            case 1: return 1f - In(family, 1f - t);
            default: return t < 0.5f ? In(family, 2f * t) * 0.5f : 1f - In(family, 2f - 2f * t) * 0.5f;
        }
    }

    // The "in" curve of each family (Sine, Quad, Cubic, Quart, Quint, Expo, Circ, Elastic, Back, Bounce);
    // "out" and "in-out" are its mirror images.
    static float In(int family, float t)
    {
        switch (family)
        {
            case 0: return 1f - (float)Math.Cos(t * Math.PI * 0.5);
            case 1: return t * t;
            case 2: return t * t * t;
            case 3: return t * t * t * t;
            case 4: return t * t * t * t * t;
            case 5: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
            case 6: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
            case 7:
                if (t <= 0f || t >= 1f)
                {
                    return t;
                }
                return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3));
            case 8: return t * t * (2.70158f * t - 1.70158f);
            default: return 1f - BounceOut(1f - t);
        }
    }

    static float BounceOut(float t)
    {
        const float k = 7.5625f;
        if (t < 1f / 2.75f)
        {
            return k * t * t;
        }
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return k * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return k * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return k * t * t + 0.984375f;
    }
}
