// Stand-in for FingerGestures' Gesture, ContinuousGesture, GestureRecognitionState and ContinuousGesturePhase.
using UnityEngine;

public enum GestureRecognitionState
{
    Ready,
    Started,
    InProgress,
    Failed,
    Ended,
    Recognized
}

public enum ContinuousGesturePhase
{
    None,
    Started,
    Updated,
    Ended
}

public class Gesture
{
    public GestureRecognitionState State = GestureRecognitionState.Ready;
    public GestureRecognizer Recognizer;
    public FingerGestures.FingerList Fingers = new FingerGestures.FingerList();
    public Vector2 StartPosition;
    public Vector2 Position;
    public GameObject StartSelection;
    public GameObject Selection;
    public RaycastHit Hit;
    public float StartTime;

    public float ElapsedTime { get { return Time.time - StartTime; } }
}

public class ContinuousGesture : Gesture
{
    public ContinuousGesturePhase Phase = ContinuousGesturePhase.None;

    internal void SetPhase(ContinuousGesturePhase phase)
    {
        Phase = phase;
        State = phase == ContinuousGesturePhase.Started ? GestureRecognitionState.Started
            : phase == ContinuousGesturePhase.Updated ? GestureRecognitionState.InProgress : GestureRecognitionState.Ended;
    }
}
