// Stand-in for FingerGestures' FingerEvent, FingerDownEvent, FingerUpEvent, FingerDownDetector and FingerUpDetector.
using UnityEngine;

public class FingerEvent
{
    public FingerGestures.Finger Finger;
    public Vector2 Position;
    public GameObject Selection;
    public RaycastHit Hit;
}

public class FingerDownEvent : FingerEvent
{
}

public class FingerUpEvent : FingerEvent
{
    public float TimeHeldDown;
}

public abstract class FingerEventDetector<T> : GestureRecognizer<T> where T : FingerEvent, new()
{
    protected abstract bool Fires(FingerGestures.Finger f);

    protected override void Recognize(FingerGestures.Tracker fingers)
    {
        foreach (FingerGestures.Finger f in fingers.All.ToArray())
        {
            if (!Fires(f))
            {
                continue;
            }
            T e = new T();
            e.Finger = f;
            e.Position = f.Position;
            e.Selection = Pick(f.Position, out e.Hit);
            FingerUpEvent up = e as FingerUpEvent;
            if (up != null)
            {
                up.TimeHeldDown = f.TimeHeldDown;
            }
            Raise(e, e.Selection);
        }
    }
}

public class FingerDownDetector : FingerEventDetector<FingerDownEvent>
{
    protected override string DefaultMessageName { get { return "OnFingerDown"; } }

    protected override bool Fires(FingerGestures.Finger f)
    {
        return f.Down;
    }
}

public class FingerUpDetector : FingerEventDetector<FingerUpEvent>
{
    protected override string DefaultMessageName { get { return "OnFingerUp"; } }

    protected override bool Fires(FingerGestures.Finger f)
    {
        return f.Up;
    }
}
