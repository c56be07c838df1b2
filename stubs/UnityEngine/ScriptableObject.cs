// Stand-in for the Unity engine: ScriptableObject.
using System;

namespace UnityEngine;

public partial class ScriptableObject : Object
{
    public static ScriptableObject CreateInstance(Type type)
    {
        var o = (ScriptableObject)Activator.CreateInstance(type, true);
        Object.ApplyDefaults(o, type, 0);
        return o;
    }

    public static T CreateInstance<T>() where T : ScriptableObject
    {
        return (T)CreateInstance(typeof(T));
    }
}
