// Stand-in for the Unity engine: coroutines (Coroutine, YieldInstruction, WaitForSeconds, WaitForFixedUpdate, WaitForEndOfFrame, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public partial class YieldInstruction
{
}

public sealed partial class WaitForSeconds : YieldInstruction
{
    internal readonly float m_Seconds;

    public WaitForSeconds(float seconds)
    {
        m_Seconds = seconds;
    }
}

public sealed partial class WaitForFixedUpdate : YieldInstruction
{
}

public sealed partial class WaitForEndOfFrame : YieldInstruction
{
}

public partial class AsyncOperation : YieldInstruction
{
    public bool isDone { get; internal set; }
    public float progress { get; internal set; }
}

/// <summary>A running coroutine; also the scheduler that resumes them, frame by frame.</summary>
public sealed partial class Coroutine : YieldInstruction
{
    internal enum Phase
    {
        Update,
        Fixed,
        EndOfFrame
    }

    static readonly List<Coroutine> s_Running = new List<Coroutine>();
    static int s_FixedCount;
    static Phase? s_CurrentPhase;

    internal readonly MonoBehaviour m_Owner;
    internal readonly IEnumerator m_Routine;
    internal readonly string m_MethodName;
    internal bool m_Done;
    readonly List<Coroutine> m_Waiters = new List<Coroutine>();
    object m_Wait;
    int m_WaitFrame, m_WaitFixed;
    float m_Until;
    bool m_YieldedAtEndOfFrame;

    Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
    {
        m_Owner = owner;
        m_Routine = routine;
        m_MethodName = methodName;
    }

    internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
    {
        // A null routine is logged and gives null here, whereas Unity's StartCoroutine throws
        // NullReferenceException.
        if (routine == null)
        {
            Debug.LogError("Coroutine couldn't be started: the routine is null.");
            return null;
        }
        if (!owner.m_Go.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
            return null;
        }
        var c = new Coroutine(owner, routine, methodName);
        s_Running.Add(c);
        c.Advance();
        return c;
    }

    void Advance()
    {
        if (m_Done)
        {
            return;
        }
        if (m_Owner.m_Dead || !m_Owner.m_Go.activeInHierarchy)
        {
            m_Done = true;
            return;
        }
        bool more;
        try
        {
            more = m_Routine.MoveNext();
        }
        catch (Exception e)
        {
            Debug.LogException(e, m_Owner);
            more = false;
        }
        if (!more)
        {
            Finish();
            return;
        }
        object y = m_Routine.Current;
        m_WaitFrame = Time.frameCount;
        m_WaitFixed = s_FixedCount;
        m_YieldedAtEndOfFrame = s_CurrentPhase == Phase.EndOfFrame;
        if (y is IEnumerator nested)
        {
            y = Start(m_Owner, nested, null);
        }
        if (y is WaitForSeconds w)
        {
            m_Until = Time.time + w.m_Seconds;
        }
        if (y is Coroutine child)
        {
            if (child.m_Done)
            {
                y = null;
            }
            else
            {
                child.m_Waiters.Add(this);
            }
        }
        m_Wait = y;
    }

    void Finish()
    {
        m_Done = true;
        foreach (Coroutine parent in m_Waiters)
        {
            if (!parent.m_Done && ReferenceEquals(parent.m_Wait, this))
            {
                parent.Advance();
            }
        }
        m_Waiters.Clear();
    }

    bool ReadyIn(Phase phase)
    {
        switch (m_Wait)
        {
            case Coroutine _:
                return false;
            case WaitForFixedUpdate _:
                return phase == Phase.Fixed && s_FixedCount > m_WaitFixed;
            case WaitForEndOfFrame _:
                return phase == Phase.EndOfFrame && (Time.frameCount > m_WaitFrame || !m_YieldedAtEndOfFrame);
            case WaitForSeconds _:
                return phase == Phase.Update && Time.frameCount > m_WaitFrame && Time.time >= m_Until;
            case AsyncOperation op:
                return phase == Phase.Update && op.isDone && Time.frameCount > m_WaitFrame;
            default:
                return phase == Phase.Update && Time.frameCount > m_WaitFrame;
        }
    }

    /// <summary>Resumes the coroutines whose yield is over in this phase of the frame.</summary>
    internal static void Run(Phase phase)
    {
        if (phase == Phase.Fixed)
        {
            s_FixedCount++;
        }
        s_CurrentPhase = phase;
        try
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (!c.m_Done && c.ReadyIn(phase))
                {
                    c.Advance();
                }
            }
        }
        finally
        {
            s_CurrentPhase = null;
        }
        s_Running.RemoveAll(c => c.m_Done);
    }

    internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
    {
        foreach (Coroutine c in s_Running)
        {
            if (ReferenceEquals(c.m_Owner, owner) && match(c))
            {
                c.m_Done = true;
            }
        }
    }

    internal static void StopAll(MonoBehaviour owner)
    {
        Stop(owner, c => true);
    }

    internal static void HostReset()
    {
        s_Running.Clear();
        s_FixedCount = 0;
        s_CurrentPhase = null;
    }
}
