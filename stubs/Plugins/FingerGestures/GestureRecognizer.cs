// Stand-in for FingerGestures' GestureRecognizer and GestureRecognizer<T>: per-frame sampling, selection and message sending.
using UnityEngine;

public abstract class GestureRecognizer : MonoBehaviour
{
    public ScreenRaycaster Raycaster;
    public bool UseSendMessage = true;
    public string EventMessageName = "";
    public GameObject EventMessageTarget;
    public bool SendMessageToSelection;

    FingerGestures.Tracker tracker;
    int trackerOwner;
    ScreenRaycaster foundRaycaster;

    protected abstract string DefaultMessageName { get; }

    protected abstract void Recognize(FingerGestures.Tracker fingers);

    protected void Update()
    {
        // A copy made by Instantiate gets its own finger state.
        if (tracker == null || trackerOwner != GetInstanceID())
        {
            tracker = new FingerGestures.Tracker();
            trackerOwner = GetInstanceID();
        }
        tracker.Sample();
        Recognize(tracker);
    }

    // The object under a screen point, through the raycaster on this object (or the scene's), or null.
    protected GameObject Pick(Vector2 screenPos, out RaycastHit hit)
    {
        hit = new RaycastHit();
        ScreenRaycaster rc = Raycaster;
        if (rc == null)
        {
            if (foundRaycaster == null)
            {
                foundRaycaster = GetComponent<ScreenRaycaster>();
                if (foundRaycaster == null)
                {
                    foundRaycaster = FindObjectOfType(typeof(ScreenRaycaster)) as ScreenRaycaster;
                }
            }
            rc = foundRaycaster;
        }
        if (rc == null || !rc.Raycast(screenPos, out hit))
        {
            return null;
        }
        return hit.collider.gameObject;
    }

    // Fills a new gesture from its first finger; the start selection lies under the finger's start position.
    protected void Init(Gesture g, FingerGestures.Finger finger)
    {
        g.Recognizer = this;
        g.StartTime = finger.StarTime;
        g.Fingers.Add(finger);
        g.StartPosition = finger.StartPosition;
        g.Position = finger.Position;
        g.StartSelection = Pick(g.StartPosition, out g.Hit);
    }

    // Keeps the last hit when nothing lies under the point.
    protected void UpdateHit(Gesture g)
    {
        RaycastHit hit;
        if (Pick(g.Position, out hit) != null)
        {
            g.Hit = hit;
        }
    }

    protected void Send(object message, GameObject selection)
    {
        if (!UseSendMessage)
        {
            return;
        }
        string name = string.IsNullOrEmpty(EventMessageName) ? DefaultMessageName : EventMessageName;
        GameObject target = EventMessageTarget != null ? EventMessageTarget : gameObject;
        target.SendMessage(name, message, SendMessageOptions.DontRequireReceiver);
        if (SendMessageToSelection && selection != null && selection != target)
        {
            selection.SendMessage(name, message, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public abstract class GestureRecognizer<T> : GestureRecognizer where T : class
{
    public event System.Action<T> OnGesture;

    protected void Raise(T message, GameObject selection)
    {
        Send(message, selection);
        if (OnGesture != null)
        {
            OnGesture(message);
        }
    }
}
