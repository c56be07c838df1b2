// Stand-in for the Unity engine: Transform and Space.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public enum Space
{
    World = 0,
    Self = 1
}

public partial class Transform : Component, IEnumerable
{
    internal Transform m_Parent;
    internal readonly List<Transform> m_Children = new List<Transform>();
    internal Vector3 m_LocalPosition = Vector3.zero;
    internal Quaternion m_LocalRotation = Quaternion.identity;
    internal Vector3 m_LocalScale = Vector3.one;

    internal Transform()
    {
    }

    public Vector3 localPosition
    {
        get { return m_LocalPosition; }
        set { m_LocalPosition = value; }
    }

    public Quaternion localRotation
    {
        get { return m_LocalRotation; }
        set { m_LocalRotation = value; }
    }

    public Vector3 localScale
    {
        get { return m_LocalScale; }
        set { m_LocalScale = value; }
    }

    public Vector3 position
    {
        get { return m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
        set { m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
    }

    public Quaternion rotation
    {
        get { return m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
        set { m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
    }

    public Vector3 lossyScale
    {
        // Multiplies the scales component by component and ignores rotation, while Unity's
        // lossyScale comes from the world matrix and so also reflects a rotated parent with
        // non-uniform scale.
        get { return m_Parent is null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale); }
    }

    public Vector3 eulerAngles
    {
        get { return rotation.eulerAngles; }
        set { rotation = Quaternion.Euler(value); }
    }

    public Vector3 localEulerAngles
    {
        get { return m_LocalRotation.eulerAngles; }
        set { m_LocalRotation = Quaternion.Euler(value); }
    }

    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 up => rotation * Vector3.up;
    public Vector3 right => rotation * Vector3.right;

    /// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
    public Transform parent
    {
        get { return m_Parent; }
        set { Reparent(value == null ? null : value, true); }
    }

    internal void Reparent(Transform p, bool keepWorld)
    {
        for (Transform t = p; t is not null; t = t.m_Parent)
        {
            if (ReferenceEquals(t, this))
            {
                Debug.LogError("Cannot make '" + name + "' a child of itself or of its own child.");
                return;
            }
        }
        Vector3 wp = position, ws = lossyScale;
        Quaternion wr = rotation;
        bool wasActive = m_Go.activeInHierarchy;
        m_Parent?.m_Children.Remove(this);
        m_Parent = p;
        p?.m_Children.Add(this);
        if (keepWorld)
        {
            position = wp;
            rotation = wr;
            m_LocalScale = p is null ? ws : Div(ws, p.lossyScale);
        }
        if (wasActive != m_Go.activeInHierarchy)
        {
            MonoBehaviour.Refresh(m_Go);
        }
    }

    public Transform root
    {
        get
        {
            Transform t = this;
            while (t.m_Parent is not null)
            {
                t = t.m_Parent;
            }
            return t;
        }
    }

    public int childCount => m_Children.Count;

    public Transform GetChild(int index)
    {
        return m_Children[index];
    }

    public IEnumerator GetEnumerator()
    {
        return m_Children.ToArray().GetEnumerator();
    }

    /// <summary>A child by name, or a descendant by path "a/b"; inactive ones included.</summary>
    public Transform Find(string name)
    {
        Transform t = this;
        foreach (string part in name.Split('/'))
        {
            t = t.m_Children.Find(c => c.m_Go.m_Name == part);
            if (t is null)
            {
                return null;
            }
        }
        return t;
    }

    public void DetachChildren()
    {
        foreach (Transform c in m_Children.ToArray())
        {
            c.Reparent(null, true);
        }
    }

    internal void Walk(Action<Transform> visit)
    {
        visit(this);
        foreach (Transform c in m_Children.ToArray())
        {
            c.Walk(visit);
        }
    }

    public Vector3 TransformPoint(Vector3 p)
    {
        Vector3 local = m_LocalPosition + m_LocalRotation * Mul(m_LocalScale, p);
        return m_Parent is null ? local : m_Parent.TransformPoint(local);
    }

    public Vector3 TransformPoint(float x, float y, float z)
    {
        return TransformPoint(new Vector3(x, y, z));
    }

    public Vector3 InverseTransformPoint(Vector3 p)
    {
        Vector3 q = m_Parent is null ? p : m_Parent.InverseTransformPoint(p);
        return Div(Quaternion.Inverse(m_LocalRotation) * (q - m_LocalPosition), m_LocalScale);
    }

    public Vector3 TransformDirection(Vector3 d)
    {
        return rotation * d;
    }

    public Vector3 InverseTransformDirection(Vector3 d)
    {
        return Quaternion.Inverse(rotation) * d;
    }

    public void Translate(Vector3 translation, Space relativeTo = Space.Self)
    {
        position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
    }

    public void Translate(float x, float y, float z, Space relativeTo = Space.Self)
    {
        Translate(new Vector3(x, y, z), relativeTo);
    }

    public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self)
    {
        Quaternion q = Quaternion.Euler(eulerAngles);
        if (relativeTo == Space.Self)
        {
            m_LocalRotation = m_LocalRotation * q;
        }
        else
        {
            rotation = q * rotation;
        }
    }

    public void RotateAround(Vector3 point, Vector3 axis, float angle)
    {
        Quaternion q = Quaternion.AngleAxis(angle, axis);
        position = point + q * (position - point);
        rotation = q * rotation;
    }

    public void LookAt(Transform target)
    {
        LookAt(target.position, Vector3.up);
    }

    public void LookAt(Vector3 worldPosition)
    {
        LookAt(worldPosition, Vector3.up);
    }

    public void LookAt(Vector3 worldPosition, Vector3 worldUp)
    {
        Vector3 dir = worldPosition - position;
        if (dir != Vector3.zero)
        {
            rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }

    static Vector3 Mul(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    static Vector3 Div(Vector3 a, Vector3 b)
    {
        return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
    }
}
