// Stand-in for FingerGestures' TapRecognizer and TapGesture (RequiredTaps 2 makes it the double tap recognizer).
using UnityEngine;

public class TapGesture : Gesture
{
    public int Taps;
}

public class TapRecognizer : GestureRecognizer<TapGesture>
{
    public int RequiredTaps = 1;
    public float MaxDuration = 0.5f;
    public float MoveTolerance = 5f;
    public float MaxDelayBetweenTaps = 0.4f;
    public float MaxDistanceBetweenTaps = 20f;

    TapGesture current;
    FingerGestures.Finger finger;
    bool pressed;
    float lastUpTime;

    protected override string DefaultMessageName
    {
        get { return RequiredTaps == 2 ? "OnDoubleTap" : "OnTap"; }
    }

    protected override void Recognize(FingerGestures.Tracker fingers)
    {
        if (current != null && pressed)
        {
            if (fingers.Touching.Count > (finger.IsDown ? 1 : 0) || Time.time - finger.StarTime > MaxDuration
                || (finger.Position - finger.StartPosition).magnitude > MoveTolerance)
            {
                current.State = GestureRecognitionState.Failed;
                current = null;
                pressed = false;
            }
            else if (!finger.IsDown)
            {
                pressed = false;
                lastUpTime = Time.time;
                current.Taps++;
                current.Position = finger.Position;
                if (current.Taps >= RequiredTaps)
                {
                    TapGesture g = current;
                    current = null;
                    g.State = GestureRecognitionState.Recognized;
                    g.Selection = Pick(g.Position, out g.Hit);
                    Raise(g, g.Selection);
                }
            }
            return;
        }
        if (current != null && Time.time - lastUpTime > MaxDelayBetweenTaps)
        {
            current.State = GestureRecognitionState.Failed;
            current = null;
        }
        FingerGestures.Finger f = fingers.SingleNewFinger();
        if (f == null)
        {
            return;
        }
        if (current != null && (f.Position - current.StartPosition).magnitude > MaxDistanceBetweenTaps)
        {
            current = null;
        }
        if (current == null)
        {
            current = new TapGesture();
            Init(current, f);
            current.State = GestureRecognitionState.Started;
        }
        finger = f;
        pressed = true;
    }
}
