// Stand-in for the Unity engine: MonoBehaviour (messages by reflection, Invoke, lifecycle) and SendMessageOptions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public enum SendMessageOptions
{
    RequireReceiver = 0,
    DontRequireReceiver = 1
}

public partial class MonoBehaviour : Behaviour
{
    internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
    internal static readonly object NoArg = new object();
    internal static int s_Suspend;
    static readonly Dictionary<(Type, string, Type, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, Type, bool), MethodInfo>();
    static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

    internal bool m_Awoken, m_EnabledState, m_Started;

    sealed class InvokeEntry
    {
        public MonoBehaviour Owner;
        public string Method;
        public float Due, Rate;
        public bool Cancelled;
    }

    public MonoBehaviour()
    {
        s_Behaviours.Add(this);
    }

    // Lifecycle
    /// <summary>Brings the behaviours of a game object (and its children) in line with its state: Awake, OnEnable, OnDisable.</summary>
    internal static void Refresh(GameObject go, bool recursive = true)
    {
        if (s_Suspend > 0 || go.m_Dead)
        {
            return;
        }
        foreach (Component c in go.m_Components.ToArray())
        {
            if (c is MonoBehaviour mb)
            {
                mb.Sync();
            }
        }
        if (recursive)
        {
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                Refresh(child.m_Go);
            }
        }
    }

    internal void Sync()
    {
        if (s_Suspend > 0 || m_Dead || m_Go.m_Dead)
        {
            return;
        }
        bool active = m_Go.activeInHierarchy;
        if (active && !m_Awoken)
        {
            m_Awoken = true;
            Call("Awake");
            if (m_Dead)
            {
                return;
            }
            active = m_Go.activeInHierarchy;
        }
        bool want = active && enabled;
        if (want != m_EnabledState)
        {
            m_EnabledState = want;
            Call(want ? "OnEnable" : "OnDisable");
        }
        if (!active)
        {
            Coroutine.StopAll(this);
        }
    }

    internal void NotifyDestroy()
    {
        if (m_EnabledState)
        {
            m_EnabledState = false;
            Call("OnDisable");
        }
        if (m_Awoken)
        {
            Call("OnDestroy");
        }
        Coroutine.StopAll(this);
        CancelInvoke();
    }

    internal static void RunStarts()
    {
        // After 16 passes, behaviours still unstarted wait for the next call, and RunAll skips
        // them until then; Unity has no such pass limit before a behaviour's first Update.
        for (int pass = 0; pass < 16; pass++)
        {
            bool any = false;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Dead && mb.m_EnabledState && !mb.m_Started)
                {
                    mb.m_Started = true;
                    any = true;
                    mb.Call("Start");
                }
            }
            if (!any)
            {
                return;
            }
        }
    }

    /// <summary>Update, LateUpdate, FixedUpdate: on started, enabled behaviours of active objects.</summary>
    internal static void RunAll(string message)
    {
        foreach (MonoBehaviour mb in s_Behaviours.ToArray())
        {
            if (!mb.m_Dead && mb.m_Started && mb.m_EnabledState)
            {
                mb.Call(message);
            }
        }
    }

    /// <summary>A message to every behaviour of every active object (OnApplicationQuit, OnLevelWasLoaded...).</summary>
    internal static void SendToAll(string message, object arg)
    {
        foreach (MonoBehaviour mb in s_Behaviours.ToArray())
        {
            if (!mb.m_Dead && mb.m_Go is not null && mb.m_Go.activeInHierarchy)
            {
                mb.Call(message, arg);
            }
        }
    }

    // Messages by name
    internal bool Call(string name, object arg = null)
    {
        MethodInfo m = FindMethod(GetType(), name, arg ?? NoArg);
        if (m is null)
        {
            return false;
        }
        Run(m, arg ?? NoArg);
        return true;
    }

    void Run(MethodInfo m, object arg)
    {
        try
        {
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg == NoArg ? null : arg };
            object result = m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            if (result is IEnumerator routine && !m_Dead)
            {
                StartCoroutine(routine);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e, this);
        }
    }

    /// <summary>
    /// The method a message by this name reaches: searched from the most derived type down, private ones
    /// included; the first type declaring a fitting one wins. One taking the argument's type is preferred,
    /// then one taking no parameter.
    /// </summary>
    internal static MethodInfo FindMethod(Type type, string name, object arg)
    {
        bool hasArg = arg != NoArg;
        Type argType = arg?.GetType();
        var key = (type, name, argType, hasArg);
        if (s_Methods.TryGetValue(key, out MethodInfo found))
        {
            return found;
        }
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t is not null && found is null; t = t.BaseType)
        {
            MethodInfo none = null;
            foreach (MethodInfo m in t.GetMethods(flags))
            {
                if (m.Name != name || m.IsGenericMethodDefinition)
                {
                    continue;
                }
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    none = m;
                }
                else if (ps.Length == 1 && hasArg && (argType is null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(argType)))
                {
                    found = m;
                }
            }
            found ??= none;
        }
        s_Methods[key] = found;
        return found;
    }

    internal static void Deliver(IEnumerable<GameObject> targets, string name, object arg, SendMessageOptions options)
    {
        bool received = false;
        foreach (GameObject go in targets)
        {
            if (go.m_Dead || !go.activeInHierarchy)
            {
                continue;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Dead)
                {
                    MethodInfo m = FindMethod(mb.GetType(), name, arg);
                    if (m is not null)
                    {
                        received = true;
                        mb.Run(m, arg);
                    }
                }
            }
        }
        if (!received && options == SendMessageOptions.RequireReceiver)
        {
            Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }

    // Invoke
    public void Invoke(string methodName, float time)
    {
        InvokeRepeating(methodName, time, 0f);
    }

    public void InvokeRepeating(string methodName, float time, float repeatRate)
    {
        s_Invokes.Add(new InvokeEntry { Owner = this, Method = methodName, Due = Time.time + time, Rate = repeatRate });
    }

    public void CancelInvoke()
    {
        CancelInvoke(null);
    }

    public void CancelInvoke(string methodName)
    {
        foreach (InvokeEntry e in s_Invokes)
        {
            if (ReferenceEquals(e.Owner, this) && (methodName == null || e.Method == methodName))
            {
                e.Cancelled = true;
            }
        }
        s_Invokes.RemoveAll(e => e.Cancelled);
    }

    public bool IsInvoking()
    {
        return s_Invokes.Exists(e => ReferenceEquals(e.Owner, this));
    }

    public bool IsInvoking(string methodName)
    {
        return s_Invokes.Exists(e => ReferenceEquals(e.Owner, this) && e.Method == methodName);
    }

    /// <summary>Calls the invokes that are due (parameterless methods found by name, base classes included).</summary>
    internal static void RunInvokes()
    {
        foreach (InvokeEntry e in s_Invokes.ToArray())
        {
            if (e.Cancelled || e.Due > Time.time)
            {
                continue;
            }
            if (e.Owner.m_Dead)
            {
                e.Cancelled = true;
                continue;
            }
            if (e.Rate > 0f)
            {
                e.Due += e.Rate;
            }
            else
            {
                e.Cancelled = true;
            }
            MethodInfo m = FindMethod(e.Owner.GetType(), e.Method, NoArg);
            if (m is null || m.GetParameters().Length != 0)
            {
                Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                continue;
            }
            e.Owner.Run(m, NoArg);
        }
        s_Invokes.RemoveAll(e => e.Cancelled);
    }

    // Coroutines
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        return Coroutine.Start(this, routine, null);
    }

    public Coroutine StartCoroutine(string methodName)
    {
        return StartCoroutine(methodName, NoArg);
    }

    public Coroutine StartCoroutine(string methodName, object value)
    {
        MethodInfo m = FindMethod(GetType(), methodName, value);
        if (m is null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
        {
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }
        object[] args = m.GetParameters().Length == 0 ? null : new[] { value == NoArg ? null : value };
        var routine = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        return Coroutine.Start(this, routine, methodName);
    }

    public void StopCoroutine(string methodName)
    {
        Coroutine.Stop(this, c => c.m_MethodName == methodName);
    }

    public void StopCoroutine(IEnumerator routine)
    {
        Coroutine.Stop(this, c => ReferenceEquals(c.m_Routine, routine));
    }

    public void StopCoroutine(Coroutine routine)
    {
        Coroutine.Stop(this, c => ReferenceEquals(c, routine));
    }

    public void StopAllCoroutines()
    {
        Coroutine.StopAll(this);
    }

    internal static void HostClear()
    {
        s_Behaviours.Clear();
        s_Invokes.Clear();
        s_Suspend = 0;
        Coroutine.HostReset();
    }
}
