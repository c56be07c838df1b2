// Stand-in for the Unity engine: Object.Instantiate (deep copy of a hierarchy) and the serializer's field defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // the serializer's own markers: [Serializable], [NonSerialized]

namespace UnityEngine;

public partial class Object
{
    const int MaxDepth = 7;
    static readonly Dictionary<(Type, bool), FieldInfo[]> s_Fields = new Dictionary<(Type, bool), FieldInfo[]>();

    public static Object Instantiate(Object original)
    {
        return Clone(original, null, null);
    }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
        return Clone(original, position, rotation);
    }

    /// <summary>
    /// Copies the original's game object with its children and components; the copy's root is named
    /// "name(Clone)" and has no parent. References inside the copied hierarchy point at the copy. The copy of a
    /// prefab template registered with Engine.RegisterPrefab (kept inactive so it never runs) is made active;
    /// any other copy keeps the original's active state. Awake and OnEnable run before this returns.
    /// </summary>
    static Object Clone(Object original, Vector3? position, Quaternion? rotation)
    {
        if (IsNull(original))
        {
            throw new ArgumentException("The Object you want to instantiate is null.");
        }
        GameObject src = original as GameObject ?? (original as Component)?.m_Go;
        if (src is null)
        {
            return CloneAsset(original);
        }
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        GameObject copy;
        MonoBehaviour.s_Suspend++;
        try
        {
            copy = CopyTree(src, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && from is not Transform)
                {
                    CopyFields(from, pair.Value, from.GetType(), map, 0, from.GetType().Assembly == typeof(Object).Assembly);
                    if (pair.Value is MonoBehaviour)
                    {
                        ApplyDefaults(pair.Value, pair.Value.GetType(), 0);
                    }
                }
            }
            copy.m_Name = src.m_Name + "(Clone)";
            copy.m_ActiveSelf = src.m_Template || src.m_ActiveSelf;
            Transform t = copy.m_Transform;
            t.m_LocalPosition = position ?? src.m_Transform.position;
            t.m_LocalRotation = rotation ?? src.m_Transform.rotation;
        }
        finally
        {
            MonoBehaviour.s_Suspend--;
        }
        MonoBehaviour.Refresh(copy);
        return map[original];
    }

    static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
    {
        var dst = new GameObject(src.m_Name) { tag = src.tag, layer = src.layer };
        dst.m_ActiveSelf = src.m_ActiveSelf;
        map[src] = dst;
        map[src.m_Transform] = dst.m_Transform;
        Transform t = dst.m_Transform;
        t.m_LocalPosition = src.m_Transform.m_LocalPosition;
        t.m_LocalRotation = src.m_Transform.m_LocalRotation;
        t.m_LocalScale = src.m_Transform.m_LocalScale;
        if (parent is not null)
        {
            t.m_Parent = parent;
            parent.m_Children.Add(t);
        }
        foreach (Component c in src.m_Components)
        {
            if (c is Transform)
            {
                continue;
            }
            var n = (Component)Activator.CreateInstance(c.GetType(), true);
            n.m_Go = dst;
            dst.m_Components.Add(n);
            if (c is Behaviour b)
            {
                ((Behaviour)n).m_Enabled = b.m_Enabled;
            }
            map[c] = n;
        }
        foreach (Transform child in src.m_Transform.m_Children)
        {
            CopyTree(child.m_Go, t, map);
        }
        return dst;
    }

    static Object CloneAsset(Object original)
    {
        // MemberwiseClone copies every field, not only serialized ones, and only arrays and Lists
        // are then copied anew, so a [Serializable] class instance is shared with the original;
        // Unity copies an asset's serialized data onto a new instance, giving nested serializable
        // objects of their own and leaving unserialized fields at their initial values.
        var copy = (Object)original.MemberwiseClone();
        copy.Register();
        copy.m_Name = original.m_Name + "(Clone)";
        for (Type t = copy.GetType(); t != typeof(Object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                object v = f.GetValue(copy);
                if (v is Array || IsList(f.FieldType))
                {
                    f.SetValue(copy, CopyValue(v, null, MaxDepth));
                }
            }
        }
        return copy;
    }

    /// <summary>
    /// Copies the serialized fields (public or [SerializeField], of a type the serializer keeps); an engine
    /// component (allFields) has all its own fields copied by the same rules. Other fields keep the new
    /// instance's initial values.
    /// </summary>
    static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth, bool allFields)
    {
        foreach (FieldInfo f in Fields(type, allFields))
        {
            if (IsSerializable(f.FieldType))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
            }
        }
    }

    static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
    {
        switch (v)
        {
            case null:
                return null;
            case Object o:
                return map != null && map.TryGetValue(o, out Object mapped) ? mapped : o;
            case string _:
                return v;
            case Array a:
                Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                }
                return arr;
        }
        Type type = v.GetType();
        if (type.IsValueType)
        {
            return v;
        }
        if (IsList(type))
        {
            var list = (IList)Activator.CreateInstance(type);
            foreach (object item in (IList)v)
            {
                list.Add(CopyValue(item, map, depth));
            }
            return list;
        }
        if (!IsSerializableClass(type))
        {
            return v;
        }
        if (depth >= MaxDepth)
        {
            return null;
        }
        object copy = New(type);
        CopyFields(v, copy, type, map, depth + 1, false);
        return copy;
    }

    /// <summary>
    /// The serializer's defaults: a null serialized field of a [Serializable] class gets a new instance,
    /// a string "", an array an empty array, a List an empty list; nested instances get the same.
    /// </summary>
    internal static void ApplyDefaults(object target, Type type, int depth)
    {
        foreach (FieldInfo f in Fields(type, false))
        {
            Type ft = f.FieldType;
            if (!IsSerializable(ft) || typeof(Object).IsAssignableFrom(ft) || ft.IsValueType)
            {
                continue;
            }
            object v = f.GetValue(target);
            if (v == null)
            {
                if (ft == typeof(string))
                {
                    f.SetValue(target, "");
                }
                else if (ft.IsArray)
                {
                    f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                }
                else if (IsList(ft))
                {
                    f.SetValue(target, Activator.CreateInstance(ft));
                }
                else if (depth < MaxDepth)
                {
                    object n = New(ft);
                    ApplyDefaults(n, ft, depth + 1);
                    f.SetValue(target, n);
                }
            }
            else if (IsSerializableClass(v.GetType()) && depth < MaxDepth)
            {
                ApplyDefaults(v, v.GetType(), depth + 1);
            }
        }
    }

    static FieldInfo[] Fields(Type type, bool allFields)
    {
        if (s_Fields.TryGetValue((type, allFields), out FieldInfo[] cached))
        {
            return cached;
        }
        var list = new List<FieldInfo>();
        for (Type t = type; t is not null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
            && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsInitOnly && !f.IsNotSerialized && (allFields || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                {
                    list.Add(f);
                }
            }
        }
        return s_Fields[(type, allFields)] = list.ToArray();
    }

    static bool IsList(Type t)
    {
        return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
    }

    static bool IsSerializableClass(Type t)
    {
        return t.IsClass && !t.IsAbstract && !t.IsGenericType && (t.Attributes & TypeAttributes.Serializable) != 0
            && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
            && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
    }

    /// <summary>The types the serializer keeps: values, strings, engine objects, [Serializable] classes, and arrays and Lists of those.</summary>
    static bool IsSerializable(Type t)
    {
        // Any value type passes here, so Instantiate copies fields of any struct; Unity serializes
        // only primitives, enums, its own structs and [Serializable] structs, and leaves fields of
        // other structs at their initial values in a copy.
        if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
        {
            return true;
        }
        Type element = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
        if (element != null)
        {
            return !element.IsArray && !IsList(element) && IsSerializable(element);
        }
        return IsSerializableClass(t);
    }

    static object New(Type t)
    {
        return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true)
            : RuntimeHelpers.GetUninitializedObject(t);
    }
}
