// Stand-in for the Unity engine: GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public sealed partial class GameObject : Object
{
    internal readonly List<Component> m_Components = new List<Component>();
    internal Transform m_Transform;
    internal bool m_ActiveSelf = true;
    internal bool m_Keep;
    internal bool m_Template;
    bool m_Destroying;

    public GameObject() : this("New Game Object")
    {
    }

    public GameObject(string name)
    {
        m_Name = name;
        m_Transform = new Transform();
        m_Transform.m_Go = this;
        m_Components.Add(m_Transform);
    }

    public Transform transform
    {
        get { return m_Transform; }
    }

    public GameObject gameObject
    {
        get { return this; }
    }

    /// <summary>
    /// Any string is accepted here, unlike Unity, which throws when the tag being set is not
    /// defined in the project's tag list.
    /// </summary>
    public string tag { get; set; } = "Untagged";

    /// <summary>
    /// Any int is accepted here; Unity allows only layers 0 to 31 and reports an error for any
    /// other value.
    /// </summary>
    public int layer { get; set; }

    public bool CompareTag(string tag)
    {
        return this.tag == tag;
    }

    public bool activeSelf
    {
        get { return m_ActiveSelf; }
    }

    public bool activeInHierarchy
    {
        get
        {
            if (m_Dead)
            {
                return false;
            }
            for (Transform t = m_Transform; t is not null; t = t.m_Parent)
            {
                if (!t.m_Go.m_ActiveSelf)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public void SetActive(bool value)
    {
        if (m_ActiveSelf != value)
        {
            m_ActiveSelf = value;
            MonoBehaviour.Refresh(this);
        }
    }

    // Components
    public Component AddComponent(Type componentType)
    {
        foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
        {
            Type need = req.m_Type0;
            if (need is not null && !need.IsAbstract && GetComponent(need) is null)
            {
                AddComponent(need);
            }
        }
        var c = (Component)Activator.CreateInstance(componentType, true);
        c.m_Go = this;
        m_Components.Add(c);
        if (c is MonoBehaviour)
        {
            Object.ApplyDefaults(c, c.GetType(), 0);
        }
        MonoBehaviour.Refresh(this, false);
        return c;
    }

    public T AddComponent<T>() where T : Component
    {
        return (T)AddComponent(typeof(T));
    }

    public Component GetComponent(Type type)
    {
        foreach (Component c in m_Components)
        {
            if (type.IsInstanceOfType(c))
            {
                return c;
            }
        }
        return null;
    }

    public T GetComponent<T>()
    {
        return (T)(object)GetComponent(typeof(T));
    }

    public Component[] GetComponents(Type type)
    {
        return m_Components.FindAll(type.IsInstanceOfType).ToArray();
    }

    public T[] GetComponents<T>()
    {
        return Cast<T>(m_Components.FindAll(c => c is T));
    }

    public Component GetComponentInChildren(Type type)
    {
        var found = new List<Component>();
        Collect(type, false, found, true);
        return found.Count > 0 ? found[0] : null;
    }

    public T GetComponentInChildren<T>()
    {
        return (T)(object)GetComponentInChildren(typeof(T));
    }

    public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
    {
        var found = new List<Component>();
        Collect(type, includeInactive, found, false);
        return found.ToArray();
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var found = new List<Component>();
        Collect(typeof(T), includeInactive, found, false);
        return Cast<T>(found);
    }

    internal void Collect(Type type, bool includeInactive, List<Component> found, bool firstOnly)
    {
        if (!includeInactive && !activeInHierarchy)
        {
            return;
        }
        foreach (Component c in m_Components)
        {
            if (type.IsInstanceOfType(c))
            {
                found.Add(c);
                if (firstOnly)
                {
                    return;
                }
            }
        }
        foreach (Transform child in m_Transform.m_Children)
        {
            child.m_Go.Collect(type, includeInactive, found, firstOnly);
            if (firstOnly && found.Count > 0)
            {
                return;
            }
        }
    }

    static T[] Cast<T>(List<Component> list)
    {
        var result = new T[list.Count];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = (T)(object)list[i];
        }
        return result;
    }

    // Unity 4 shortcuts
    public Renderer renderer => GetComponent<Renderer>();
    public Collider collider => GetComponent<Collider>();
    public Rigidbody rigidbody => GetComponent<Rigidbody>();
    public AudioSource audio => GetComponent<AudioSource>();
    public Camera camera => GetComponent<Camera>();
    public Animation animation => GetComponent<Animation>();
    public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

    // Messages
    public void SendMessage(string methodName)
    {
        SendMessage(methodName, MonoBehaviour.NoArg, SendMessageOptions.RequireReceiver);
    }

    public void SendMessage(string methodName, object value)
    {
        SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
    }

    public void SendMessage(string methodName, SendMessageOptions options)
    {
        SendMessage(methodName, MonoBehaviour.NoArg, options);
    }

    public void SendMessage(string methodName, object value, SendMessageOptions options)
    {
        MonoBehaviour.Deliver(new[] { this }, methodName, value, options);
    }

    public void BroadcastMessage(string methodName)
    {
        BroadcastMessage(methodName, MonoBehaviour.NoArg, SendMessageOptions.RequireReceiver);
    }

    public void BroadcastMessage(string methodName, object parameter)
    {
        BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
    }

    public void BroadcastMessage(string methodName, SendMessageOptions options)
    {
        BroadcastMessage(methodName, MonoBehaviour.NoArg, options);
    }

    public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
    {
        var targets = new List<GameObject>();
        m_Transform.Walk(t => targets.Add(t.m_Go));
        MonoBehaviour.Deliver(targets, methodName, parameter, options);
    }

    public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
        var targets = new List<GameObject>();
        for (Transform t = m_Transform; t is not null; t = t.m_Parent)
        {
            targets.Add(t.m_Go);
        }
        MonoBehaviour.Deliver(targets, methodName, value, options);
    }

    // Finding
    /// <summary>An active game object by name, or by path "a/b" (a leading '/' asks for a root).</summary>
    public static GameObject Find(string name)
    {
        string[] parts = name.Split('/');
        bool rooted = name.StartsWith("/");
        foreach (GameObject go in HostAll<GameObject>())
        {
            if (go.m_Name == parts[parts.Length - 1] && go.activeInHierarchy && go.MatchesPath(parts, rooted))
            {
                return go;
            }
        }
        return null;
    }

    bool MatchesPath(string[] parts, bool rooted)
    {
        Transform t = m_Transform;
        int first = rooted ? 1 : 0;
        for (int i = parts.Length - 2; i >= first; i--)
        {
            t = t.m_Parent;
            if (t is null || t.m_Go.m_Name != parts[i])
            {
                return false;
            }
        }
        return !rooted || t.m_Parent is null;
    }

    /// <summary>
    /// A tag that is not defined gives null here and an empty array from FindGameObjectsWithTag,
    /// unlike Unity, which throws for a tag not defined in the project.
    /// </summary>
    public static GameObject FindWithTag(string tag)
    {
        GameObject[] all = FindGameObjectsWithTag(tag);
        return all.Length > 0 ? all[0] : null;
    }

    public static GameObject[] FindGameObjectsWithTag(string tag)
    {
        var list = new List<GameObject>();
        foreach (GameObject go in HostAll<GameObject>())
        {
            if (go.tag == tag && go.activeInHierarchy)
            {
                list.Add(go);
            }
        }
        return list.ToArray();
    }

    internal static void DestroyHierarchy(GameObject go)
    {
        if (go.m_Dead || go.m_Destroying)
        {
            return;
        }
        go.m_Destroying = true;
        var all = new List<GameObject>();
        go.m_Transform.Walk(t => all.Add(t.m_Go));
        foreach (GameObject g in all)
        {
            foreach (Component c in g.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.m_EnabledState)
                {
                    mb.m_EnabledState = false;
                    mb.Call("OnDisable");
                }
            }
        }
        foreach (GameObject g in all)
        {
            foreach (Component c in g.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Dead)
                {
                    mb.NotifyDestroy();
                }
                c.Kill();
            }
            g.Kill();
        }
        go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
        go.m_Transform.m_Parent = null;
    }
}
