// Stand-in for FingerGestures' DragRecognizer and DragGesture: one finger moved beyond a tolerance; Started, Updated (when it moves), Ended.
using UnityEngine;

public class DragGesture : ContinuousGesture
{
    public Vector2 DeltaMove;
    public Vector2 TotalMove;
}

public class DragRecognizer : GestureRecognizer<DragGesture>
{
    public float MoveTolerance = 5f;

    DragGesture current;
    FingerGestures.Finger finger;
    bool active;

    public DragRecognizer()
    {
        SendMessageToSelection = true;
    }

    protected override string DefaultMessageName
    {
        get { return "OnDrag"; }
    }

    protected override void Recognize(FingerGestures.Tracker fingers)
    {
        if (current == null)
        {
            finger = fingers.SingleNewFinger();
            if (finger != null)
            {
                current = new DragGesture();
                Init(current, finger);
                active = false;
            }
            return;
        }
        bool lost = !finger.IsDown || fingers.Touching.Count > 1;
        if (!active)
        {
            if (lost)
            {
                current = null;
            }
            else if ((finger.Position - finger.StartPosition).magnitude > MoveTolerance)
            {
                active = true;
                Move(ContinuousGesturePhase.Started);
            }
            return;
        }
        if (lost)
        {
            DragGesture g = current;
            current = null;
            Move(g, ContinuousGesturePhase.Ended);
        }
        else
        {
            Move(ContinuousGesturePhase.Updated);
        }
    }

    void Move(ContinuousGesturePhase phase)
    {
        Move(current, phase);
    }

    void Move(DragGesture g, ContinuousGesturePhase phase)
    {
        g.DeltaMove = finger.Position - g.Position;
        g.Position = finger.Position;
        g.TotalMove = g.Position - g.StartPosition;
        g.SetPhase(phase);
        if (phase == ContinuousGesturePhase.Started)
        {
            g.Selection = g.StartSelection;
        }
        if (phase != ContinuousGesturePhase.Updated || g.DeltaMove.sqrMagnitude > 0f)
        {
            UpdateHit(g);
            Raise(g, g.Selection);
        }
    }
}
