// Stand-in for FingerGestures' PinchRecognizer and PinchGesture: two fingers; Delta is the change of their gap in pixels since the last message.
using UnityEngine;

public class PinchGesture : ContinuousGesture
{
    public float Delta;
    public float Gap;
}

public class PinchRecognizer : TwoFingerRecognizer<PinchGesture>
{
    public float MinDistance = 5f;

    protected override string DefaultMessageName { get { return "OnPinch"; } }
    protected override float Threshold { get { return MinDistance; } }

    protected override float Measure(Vector2 a, Vector2 b)
    {
        return (a - b).magnitude;
    }

    protected override float Change(float from, float to)
    {
        return to - from;
    }

    protected override void Apply(PinchGesture g, float delta, float total, float value)
    {
        g.Delta = delta;
        g.Gap = value;
    }
}
