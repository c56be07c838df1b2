// Stand-in for 2D Toolkit's UI: tk2dUIManager, tk2dUIItem, tk2dUIToggleButton, tk2dUIScrollbar
// and tk2dUIScrollableArea.
using System;
using UnityEngine;

public class tk2dUIManager : MonoBehaviour
{
    private static tk2dUIManager instance;
    public bool InputEnabled = true;
    private bool wasPressed;
    private tk2dUIItem pressedItem;

    public static tk2dUIManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(tk2dUIManager)) as tk2dUIManager;
                if (instance == null)
                {
                    instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    // The first touch, else the left mouse button, presses the item under it; releasing it
    // over the same item clicks that item.
    void Update()
    {
        bool pressed = Input.touchCount > 0 || Input.GetMouseButton(0);
        Vector3 position = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
        if (!InputEnabled)
        {
            wasPressed = pressed;
            pressedItem = null;
            return;
        }
        if (pressed && !wasPressed)
        {
            pressedItem = ItemAt(position);
            if (pressedItem != null)
            {
                pressedItem.Press();
            }
        }
        else if (!pressed && wasPressed && pressedItem != null)
        {
            tk2dUIItem item = pressedItem;
            pressedItem = null;
            item.Release(ItemAt(position) == item);
        }
        wasPressed = pressed;
    }

    private static tk2dUIItem ItemAt(Vector3 screenPosition)
    {
        Camera[] cameras = Camera.allCameras;
        Array.Sort(cameras, (a, b) => b.depth.CompareTo(a.depth));
        foreach (Camera cam in cameras)
        {
            RaycastHit hit;
            if (Physics.Raycast(cam.ScreenPointToRay(screenPosition), out hit))
            {
                return hit.collider.GetComponent<tk2dUIItem>();
            }
        }
        return null;
    }
}

public class tk2dUIItem : MonoBehaviour
{
    private bool pressed;

    /// <summary>
    /// Only OnClick is raised here; 2D Toolkit's item also raises OnDown, OnUp and OnRelease.
    /// </summary>
    public event Action OnClick;

    public void Press()
    {
        pressed = true;
    }

    // Ends a press; over is true when the pointer is still on the item, which makes it a click.
    public void Release(bool over)
    {
        bool wasPressed = pressed;
        pressed = false;
        if (wasPressed && over && OnClick != null)
        {
            OnClick();
        }
    }

    public void SimulateClick()
    {
        Press();
        Release(true);
    }
}

public class tk2dUIToggleButton : MonoBehaviour
{
    public tk2dUIItem uiItem;
    [SerializeField] private bool isOn = true;

    public event Action<tk2dUIToggleButton> OnToggle;

    public bool IsOn
    {
        get { return isOn; }
        set
        {
            if (isOn != value)
            {
                isOn = value;
                if (OnToggle != null)
                {
                    OnToggle(this);
                }
            }
        }
    }

    void OnEnable()
    {
        if (uiItem == null)
        {
            uiItem = GetComponent<tk2dUIItem>();
        }
        if (uiItem != null)
        {
            uiItem.OnClick += Toggle;
        }
    }

    void OnDisable()
    {
        if (uiItem != null)
        {
            uiItem.OnClick -= Toggle;
        }
    }

    private void Toggle()
    {
        IsOn = !IsOn;
    }
}

public class tk2dUIScrollbar : MonoBehaviour
{
    [SerializeField] private float value;

    public event Action<tk2dUIScrollbar> OnScroll;

    // Kept within 0..1; a change raises OnScroll.
    public float Value
    {
        get { return value; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v != this.value)
            {
                this.value = v;
                if (OnScroll != null)
                {
                    OnScroll(this);
                }
            }
        }
    }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    public GameObject contentContainer;
    public float VisibleAreaLength = 1f;
    [SerializeField] private float contentLength = 1f;
    [SerializeField] private float value;

    public float ContentLength
    {
        get { return contentLength; }
        set
        {
            contentLength = value;
            Apply();
        }
    }

    // 0 shows the top of the content, 1 its end: the container moves up by that share of the
    // length that does not fit.
    public float Value
    {
        get { return value; }
        set
        {
            this.value = float.IsNaN(value) ? 0 : Mathf.Clamp01(value);
            Apply();
        }
    }

    private void Apply()
    {
        if (contentContainer != null)
        {
            Vector3 p = contentContainer.transform.localPosition;
            p.y = value * Mathf.Max(0, contentLength - VisibleAreaLength);
            contentContainer.transform.localPosition = p;
        }
    }
}
