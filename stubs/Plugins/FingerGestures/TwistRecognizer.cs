// Stand-in for FingerGestures' TwistRecognizer and TwistGesture: two fingers turning; degrees, counter-clockwise positive.
using UnityEngine;

public class TwistGesture : ContinuousGesture
{
    public float DeltaRotation;
    public float TotalRotation;
}

public class TwistRecognizer : TwoFingerRecognizer<TwistGesture>
{
    public float MinRotation = 5f;

    protected override string DefaultMessageName { get { return "OnTwist"; } }
    protected override float Threshold { get { return MinRotation; } }

    protected override float Measure(Vector2 a, Vector2 b)
    {
        return Mathf.Atan2(b.y - a.y, b.x - a.x) * Mathf.Rad2Deg;
    }

    protected override float Change(float from, float to)
    {
        float d = (to - from) % 360f;
        return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
    }

    protected override void Apply(TwistGesture g, float delta, float total, float value)
    {
        g.DeltaRotation = delta;
        g.TotalRotation = total;
    }
}
