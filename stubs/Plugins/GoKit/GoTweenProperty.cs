// Stand-in for GoKit's tween properties: what a GoTween changes on its target (a named property or
// field found by reflection, a material colour, a path, a shake).
using System;
using System.Reflection;
using UnityEngine;

internal abstract class GoTweenProperty
{
    protected Func<object> get;
    protected Action<object> set;

    // Reads the start value; false when the target has nothing to tween.
    internal abstract bool Prepare(object target, bool isFrom);

    internal abstract void Apply(float t);

    // Binds get/set to the most derived property or field of that name.
    protected bool Bind(object target, string name)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            PropertyInfo prop = type.GetProperty(name, flags);
            if (prop != null && prop.CanWrite)
            {
                get = () => prop.CanRead ? prop.GetValue(target, null) : null;
                set = v => prop.SetValue(target, v, null);
                return true;
            }
            FieldInfo field = type.GetField(name, flags);
            if (field != null)
            {
                get = () => field.GetValue(target);
                set = v => field.SetValue(target, v);
                return true;
            }
        }
        Go.Log("GoKit: " + target.GetType().Name + " has no property or field named " + name);
        return false;
    }
}

internal sealed class GoValueProperty : GoTweenProperty
{
    readonly string name;
    readonly object value;
    readonly bool relative;
    readonly GoMaterialColorType? colorType;
    object start, end;

    internal GoValueProperty(string name, object value, bool relative)
    {
        this.name = name;
        this.value = value;
        this.relative = relative;
    }

    internal GoValueProperty(GoMaterialColorType colorType, Color value, bool relative)
    {
        this.colorType = colorType;
        this.value = value;
        this.relative = relative;
    }

    internal override bool Prepare(object target, bool isFrom)
    {
        if (colorType.HasValue ? !BindMaterial(target) : !Bind(target, name))
        {
            return false;
        }
        object current = get() ?? Activator.CreateInstance(value.GetType());
        object other = relative ? Combine(current, value, 1f, true) : value;
        start = isFrom ? other : current;
        end = isFrom ? current : other;
        return true;
    }

    internal override void Apply(float t)
    {
        set(Combine(start, end, t, false));
    }

    bool BindMaterial(object target)
    {
        var component = target as Component;
        Renderer renderer = component != null ? component.GetComponent<Renderer>() : null;
        if (renderer == null)
        {
            Go.Log("GoKit: materialColor needs a renderer on " + target);
            return false;
        }
        string slot = colorType == GoMaterialColorType.SpecColor ? "_SpecColor"
            : colorType == GoMaterialColorType.Emission ? "_Emission"
            : colorType == GoMaterialColorType.ReflectColor ? "_ReflectColor" : null;
        if (slot == null)
        {
            get = () => renderer.material.color;
            set = v => renderer.material.color = (Color)v;
        }
        else
        {
            get = () => renderer.material.GetColor(slot);
            set = v => renderer.material.SetColor(slot, (Color)v);
        }
        return true;
    }

    // a + b when adding, else a + (b - a) * t.
    static object Combine(object a, object b, float t, bool add)
    {
        switch (a)
        {
            case float f: return add ? f + (float)b : f + ((float)b - f) * t;
            case int i: return add ? i + (int)b : (int)Math.Round(i + ((int)b - i) * t);
            case Vector2 v2: return add ? v2 + (Vector2)b : v2 + ((Vector2)b - v2) * t;
            case Vector3 v3: return add ? v3 + (Vector3)b : v3 + ((Vector3)b - v3) * t;
            case Color c: return add ? c + (Color)b : c + ((Color)b - c) * t;
            default: return t < 1f ? a : b;
        }
    }
}

internal sealed class GoPathProperty : GoTweenProperty
{
    readonly string name;
    readonly GoSpline spline;
    readonly bool relative;
    readonly GoLookAtType lookAt;
    readonly Transform lookTarget;
    GoSpline path;
    bool reversed;
    Transform transform;

    internal GoPathProperty(string name, GoSpline spline, bool relative, GoLookAtType lookAt = GoLookAtType.None, Transform lookTarget = null)
    {
        this.name = name;
        this.spline = spline;
        this.relative = relative;
        this.lookAt = lookAt;
        this.lookTarget = lookTarget;
    }

    internal override bool Prepare(object target, bool isFrom)
    {
        if (!Bind(target, name))
        {
            return false;
        }
        path = relative ? spline.RelativeTo((Vector3)get()) : spline;
        reversed = isFrom;
        transform = target as Transform;
        return true;
    }

    internal override void Apply(float t)
    {
        if (reversed)
        {
            t = 1f - t;
        }
        Vector3 point = path.GetPoint(t);
        set(point);
        if (transform != null && lookAt == GoLookAtType.NextPathNode)
        {
            transform.LookAt(path.GetPoint(Mathf.Min(1f, t + 0.01f)));
        }
        else if (transform != null && lookAt == GoLookAtType.TargetTransform && lookTarget != null)
        {
            transform.LookAt(lookTarget);
        }
    }
}

// Jumps to random offsets within the magnitude around the start value, shrinking to nothing at the end.
internal sealed class GoShakeProperty : GoTweenProperty
{
    readonly Vector3 magnitude;
    readonly GoShakeType type;
    readonly int frameMod;
    readonly bool local;
    Vector3 origin;
    int frame;

    internal GoShakeProperty(Vector3 magnitude, GoShakeType type, int frameMod, bool local)
    {
        this.magnitude = magnitude;
        this.type = type;
        this.frameMod = Math.Max(1, frameMod);
        this.local = local;
    }

    internal override bool Prepare(object target, bool isFrom)
    {
        string name = type == GoShakeType.Scale ? "localScale"
            : type == GoShakeType.Eulers ? (local ? "localEulerAngles" : "eulerAngles")
            : (local ? "localPosition" : "position");
        if (!(target is Transform) || !Bind(target, name))
        {
            return false;
        }
        origin = (Vector3)get();
        return true;
    }

    internal override void Apply(float t)
    {
        if (t >= 1f)
        {
            set(origin);
        }
        else if (frame++ % frameMod == 0)
        {
            float left = 1f - Mathf.Clamp01(t);
            set(origin + new Vector3(
                UnityEngine.Random.Range(-1f, 1f) * magnitude.x,
                UnityEngine.Random.Range(-1f, 1f) * magnitude.y,
                UnityEngine.Random.Range(-1f, 1f) * magnitude.z) * left);
        }
    }
}
