// Stand-in for the Unity engine: the attributes scripts carry (SerializeField, HideInInspector, RequireComponent, ...).
using System;

namespace UnityEngine;

/// <summary>A private field the serializer keeps (copied by Instantiate, given defaults by AddComponent).</summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed partial class SerializeField : Attribute
{
}

public sealed partial class HideInInspector : Attribute
{
}

/// <summary>Base of the attributes that change how the inspector draws a field.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true)]
public abstract partial class PropertyAttribute : Attribute
{
}

/// <summary>AddComponent adds the required component first when the object lacks it.</summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed partial class RequireComponent : Attribute
{
    public Type m_Type0;

    public RequireComponent(Type requiredComponent)
    {
        m_Type0 = requiredComponent;
    }
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public sealed partial class ExecuteInEditMode : Attribute
{
}

[AttributeUsage(AttributeTargets.Class)]
public sealed partial class AddComponentMenu : Attribute
{
    public AddComponentMenu(string menuName)
    {
    }
}
