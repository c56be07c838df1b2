// Stand-in for the Unity engine: Component and Behaviour.
using System;

namespace UnityEngine;

public partial class Component : Object
{
    internal GameObject m_Go;

    public GameObject gameObject
    {
        get { return m_Go; }
    }

    public Transform transform
    {
        get { return m_Go?.m_Transform; }
    }

    public string tag
    {
        get { return m_Go.tag; }
        set { m_Go.tag = value; }
    }

    public bool CompareTag(string tag)
    {
        // Plain string comparison; Unity's CompareTag also reports an error when the tag is not
        // defined in the tag manager, which this stub never does.
        return m_Go.tag == tag;
    }

    public Component GetComponent(Type type) => m_Go.GetComponent(type);
    public T GetComponent<T>() => m_Go.GetComponent<T>();
    public Component[] GetComponents(Type type) => m_Go.GetComponents(type);
    public T[] GetComponents<T>() => m_Go.GetComponents<T>();
    public Component GetComponentInChildren(Type type) => m_Go.GetComponentInChildren(type);
    public T GetComponentInChildren<T>() => m_Go.GetComponentInChildren<T>();
    public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => m_Go.GetComponentsInChildren(type, includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_Go.GetComponentsInChildren<T>(includeInactive);

    // Unity 4 shortcuts
    public Renderer renderer => m_Go.renderer;
    public Collider collider => m_Go.collider;
    public Rigidbody rigidbody => m_Go.rigidbody;
    public AudioSource audio => m_Go.audio;
    public Camera camera => m_Go.camera;
    public Animation animation => m_Go.animation;
    public ParticleSystem particleSystem => m_Go.particleSystem;

    public void SendMessage(string methodName) => m_Go.SendMessage(methodName);
    public void SendMessage(string methodName, object value) => m_Go.SendMessage(methodName, value);
    public void SendMessage(string methodName, SendMessageOptions options) => m_Go.SendMessage(methodName, options);
    public void SendMessage(string methodName, object value, SendMessageOptions options) => m_Go.SendMessage(methodName, value, options);
    public void BroadcastMessage(string methodName) => m_Go.BroadcastMessage(methodName);
    public void BroadcastMessage(string methodName, object parameter) => m_Go.BroadcastMessage(methodName, parameter);
    public void BroadcastMessage(string methodName, SendMessageOptions options) => m_Go.BroadcastMessage(methodName, options);
    public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => m_Go.BroadcastMessage(methodName, parameter, options);
    public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_Go.SendMessageUpwards(methodName, value, options);
}

public partial class Behaviour : Component
{
    internal bool m_Enabled = true;

    public bool enabled
    {
        get { return m_Enabled; }
        set
        {
            if (m_Enabled != value)
            {
                m_Enabled = value;
                if (this is MonoBehaviour mb && !m_Dead && m_Go is not null)
                {
                    mb.Sync();
                }
            }
        }
    }
}
