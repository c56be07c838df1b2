// Stand-in for the two-finger part shared by FingerGestures' PinchRecognizer and TwistRecognizer.
using UnityEngine;

public abstract class TwoFingerRecognizer<T> : GestureRecognizer<T> where T : ContinuousGesture, new()
{
    protected T current;
    FingerGestures.Finger a;
    FingerGestures.Finger b;
    float startValue;
    float lastValue;
    float total;
    bool active;

    // The measured quantity (gap, angle), its change between two values, and the change that starts the gesture.
    protected abstract float Measure(Vector2 a, Vector2 b);
    protected abstract float Change(float from, float to);
    protected abstract float Threshold { get; }
    protected abstract void Apply(T g, float delta, float total, float value);

    protected override void Recognize(FingerGestures.Tracker fingers)
    {
        if (current == null)
        {
            if (fingers.Touching.Count == 2)
            {
                a = fingers.Touching[0];
                b = fingers.Touching[1];
                current = new T();
                Init(current, a);
                current.Fingers.Add(b);
                current.StartTime = Time.time;
                current.StartPosition = current.Position = current.Fingers.GetAveragePosition();
                current.StartSelection = Pick(current.StartPosition, out current.Hit);
                startValue = lastValue = Measure(a.Position, b.Position);
                active = false;
            }
            return;
        }
        if (!a.IsDown || !b.IsDown || fingers.Touching.Count != 2)
        {
            T g = current;
            current = null;
            if (active)
            {
                Apply(g, 0f, total, lastValue);
                g.SetPhase(ContinuousGesturePhase.Ended);
                Raise(g, g.Selection);
            }
            return;
        }
        float value = Measure(a.Position, b.Position);
        float delta = Change(lastValue, value);
        current.Position = current.Fingers.GetAveragePosition();
        if (!active)
        {
            if (Mathf.Abs(Change(startValue, value)) < Threshold)
            {
                return;
            }
            active = true;
            delta = total = Change(startValue, value);
            current.Selection = current.StartSelection;
            current.SetPhase(ContinuousGesturePhase.Started);
        }
        else
        {
            current.SetPhase(ContinuousGesturePhase.Updated);
            total += delta;
        }
        lastValue = value;
        Apply(current, delta, total, value);
        if (delta != 0f || current.Phase == ContinuousGesturePhase.Started)
        {
            Raise(current, current.Selection);
        }
    }
}
