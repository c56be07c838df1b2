// Stand-in for the Unity engine: Object (identity, fake null, Destroy, Find, DontDestroyOnLoad).
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum HideFlags
{
    None = 0,
    HideInHierarchy = 1,
    HideInInspector = 2,
    DontSave = 4,
    NotEditable = 8,
    HideAndDontSave = 13
}

public partial class Object
{
    internal static readonly List<Object> s_All = new List<Object>();
    static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
    static int s_NextId;
    static int s_DeadCount;

    internal int m_Id;
    internal bool m_Dead;
    internal string m_Name = "";
    public HideFlags hideFlags;

    public Object()
    {
        Register();
    }

    internal void Register()
    {
        m_Id = ++s_NextId;
        m_Dead = false;
        s_All.Add(this);
    }

    public string name
    {
        get { return this is Component c && c.m_Go is not null ? c.m_Go.m_Name : m_Name; }
        set
        {
            if (this is Component c && c.m_Go is not null)
            {
                c.m_Go.m_Name = value;
            }
            else
            {
                m_Name = value;
            }
        }
    }

    public int GetInstanceID()
    {
        return m_Id;
    }

    public override string ToString()
    {
        return m_Dead ? "null" : name + " (" + GetType().FullName + ")";
    }

    public override bool Equals(object other)
    {
        return other is Object o ? this == o : other == null && m_Dead;
    }

    public override int GetHashCode()
    {
        return m_Id;
    }

    static bool IsNull(Object o)
    {
        return o is null || o.m_Dead;
    }

    public static bool operator ==(Object a, Object b)
    {
        bool an = IsNull(a), bn = IsNull(b);
        return an || bn ? an && bn : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b)
    {
        return !(a == b);
    }

    public static implicit operator bool(Object o)
    {
        return !IsNull(o);
    }

    /// <summary>All live instances, inactive ones and prefab templates included.</summary>
    internal static IEnumerable<T> HostAll<T>() where T : Object
    {
        Object[] snapshot = s_All.ToArray();
        foreach (Object o in snapshot)
        {
            if (!o.m_Dead && o is T t)
            {
                yield return t;
            }
        }
    }

    public static void Destroy(Object obj, float t = 0f)
    {
        if (IsNull(obj))
        {
            return;
        }
        s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
    }

    public static void DestroyObject(Object obj, float t = 0f)
    {
        Destroy(obj, t);
    }

    public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
    {
        // This stub ignores allowDestroyingAssets and destroys any object, whereas Unity refuses
        // to destroy persistent assets unless that argument is true.
        if (!IsNull(obj))
        {
            DestroyNow(obj);
        }
    }

    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?.m_Go;
        if (!IsNull(go))
        {
            go.transform.root.gameObject.m_Keep = true;
        }
    }

    public static Object FindObjectOfType(Type type)
    {
        Object[] found = FindObjectsOfType(type);
        return found.Length > 0 ? found[0] : null;
    }

    public static T FindObjectOfType<T>() where T : Object
    {
        return (T)FindObjectOfType(typeof(T));
    }

    /// <summary>Live objects of the type; components and game objects only when active in the hierarchy. The array is a real T[].</summary>
    public static Object[] FindObjectsOfType(Type type)
    {
        var list = new List<Object>();
        foreach (Object o in HostAll<Object>())
        {
            if (!type.IsInstanceOfType(o))
            {
                continue;
            }
            GameObject go = o as GameObject ?? (o as Component)?.m_Go;
            if (go is null || go.activeInHierarchy)
            {
                list.Add(o);
            }
        }
        var result = (Object[])Array.CreateInstance(type, list.Count);
        list.CopyTo(result);
        return result;
    }

    public static T[] FindObjectsOfType<T>() where T : Object
    {
        return (T[])FindObjectsOfType(typeof(T));
    }

    internal static void DestroyNow(Object obj)
    {
        if (obj is GameObject go)
        {
            GameObject.DestroyHierarchy(go);
        }
        else if (obj is Transform)
        {
            Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
        }
        else if (obj is Component c)
        {
            if (c is MonoBehaviour mb && !mb.m_Dead)
            {
                mb.NotifyDestroy();
            }
            c.m_Go?.m_Components.Remove(c);
            c.Kill();
        }
        else
        {
            obj.Kill();
        }
    }

    internal void Kill()
    {
        if (!m_Dead)
        {
            m_Dead = true;
            s_DeadCount++;
        }
    }

    /// <summary>End of frame: destroys what Destroy queued and is due.</summary>
    internal static void HostRunDestroyQueue()
    {
        var due = new List<Object>();
        for (int i = 0; i < s_DestroyQueue.Count; i++)
        {
            if (s_DestroyQueue[i].Value <= Time.time)
            {
                due.Add(s_DestroyQueue[i].Key);
                s_DestroyQueue.RemoveAt(i--);
            }
        }
        foreach (Object o in due)
        {
            DestroyImmediate(o);
        }
    }

    internal static void HostCompact()
    {
        if (s_DeadCount > 0)
        {
            s_All.RemoveAll(o => o.m_Dead);
            MonoBehaviour.s_Behaviours.RemoveAll(b => b.m_Dead);
            s_DeadCount = 0;
        }
    }

    /// <summary>Silently drops every game object and component (no messages); assets stay.</summary>
    internal static void HostReset()
    {
        // Live objects are destroyed as a level unload would (OnDisable, OnDestroy), so the game's
        // static event subscriptions are dropped before the rest is cleared without messages.
        List<GameObject> roots = new List<GameObject>();
        foreach (Object o in s_All)
        {
            if (o is GameObject g && !IsNull(g) && g.transform.parent == null)
            {
                roots.Add(g);
            }
        }
        foreach (GameObject g in roots)
        {
            if (!IsNull(g))
            {
                DestroyNow(g);
            }
        }
        foreach (Object o in s_All)
        {
            if (o is GameObject || o is Component)
            {
                o.Kill();
            }
        }
        s_DestroyQueue.Clear();
        HostCompact();
    }
}
