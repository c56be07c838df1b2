// Stand-in for FingerGestures' SwipeRecognizer and SwipeGesture: one finger moved fast, then released; recognized at the release.
using UnityEngine;

public class SwipeGesture : Gesture
{
    public FingerGestures.SwipeDirection Direction;
    public Vector2 Move;
    public float Velocity;
}

public class SwipeRecognizer : GestureRecognizer<SwipeGesture>
{
    public float MinDistance = 50f;
    public float MinVelocity = 300f;
    public float MaxDeviation = 45f;

    SwipeGesture current;
    FingerGestures.Finger finger;

    protected override string DefaultMessageName { get { return "OnSwipe"; } }

    protected override void Recognize(FingerGestures.Tracker fingers)
    {
        if (current == null)
        {
            finger = fingers.SingleNewFinger();
            if (finger != null)
            {
                current = new SwipeGesture();
                Init(current, finger);
                current.State = GestureRecognitionState.Started;
            }
            return;
        }
        if (fingers.Touching.Count > (finger.IsDown ? 1 : 0))
        {
            current.State = GestureRecognitionState.Failed;
            current = null;
            return;
        }
        current.Position = finger.Position;
        if (finger.IsDown)
        {
            return;
        }
        SwipeGesture g = current;
        current = null;
        g.Move = g.Position - g.StartPosition;
        float elapsed = Mathf.Max(g.ElapsedTime, 0.0001f);
        g.Velocity = g.Move.magnitude / elapsed;
        float ax = Mathf.Abs(g.Move.x);
        float ay = Mathf.Abs(g.Move.y);
        float deviation = Mathf.Atan2(Mathf.Min(ax, ay), Mathf.Max(ax, ay)) * Mathf.Rad2Deg;
        if (g.Move.magnitude < MinDistance || g.Velocity < MinVelocity || deviation > MaxDeviation)
        {
            g.State = GestureRecognitionState.Failed;
            return;
        }
        g.Direction = ax >= ay ? (g.Move.x > 0f ? FingerGestures.SwipeDirection.Right : FingerGestures.SwipeDirection.Left)
            : (g.Move.y > 0f ? FingerGestures.SwipeDirection.Up : FingerGestures.SwipeDirection.Down);
        g.State = GestureRecognitionState.Recognized;
        g.Selection = Pick(g.Position, out g.Hit);
        Raise(g, g.Selection);
    }
}
