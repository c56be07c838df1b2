// Stand-in for FingerGestures' LongPressRecognizer and LongPressGesture: one finger held still for Duration seconds.
using UnityEngine;

public class LongPressGesture : Gesture
{
}

public class LongPressRecognizer : GestureRecognizer<LongPressGesture>
{
    public float Duration = 1f;
    public float MoveTolerance = 5f;

    LongPressGesture current;
    FingerGestures.Finger finger;

    protected override string DefaultMessageName { get { return "OnLongPress"; } }

    protected override void Recognize(FingerGestures.Tracker fingers)
    {
        if (current == null)
        {
            finger = fingers.SingleNewFinger();
            if (finger != null)
            {
                current = new LongPressGesture();
                Init(current, finger);
                current.State = GestureRecognitionState.Started;
            }
            return;
        }
        if (!finger.IsDown || fingers.Touching.Count > 1)
        {
            current = null;
            return;
        }
        if (current.State != GestureRecognitionState.Started)
        {
            return;
        }
        current.Position = finger.Position;
        if ((finger.Position - finger.StartPosition).magnitude > MoveTolerance)
        {
            current.State = GestureRecognitionState.Failed;
        }
        else if (current.ElapsedTime >= Duration)
        {
            current.State = GestureRecognitionState.Recognized;
            current.Selection = Pick(current.Position, out current.Hit);
            Raise(current, current.Selection);
        }
    }
}
