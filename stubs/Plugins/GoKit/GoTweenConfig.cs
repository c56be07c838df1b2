// Stand-in for GoKit's GoTweenConfig: the builder collecting a tween's properties and settings.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
    internal readonly List<GoTweenProperty> properties = new List<GoTweenProperty>();
    internal int id;
    internal float delay;
    internal int iterations = 1;
    internal GoLoopType loopType;
    internal GoEaseType easeType = GoEaseType.Linear;
    internal GoUpdateType updateType;
    internal Action<AbstractGoTween> onCompleteHandler;

    GoTweenConfig Add(GoTweenProperty property)
    {
        properties.Add(property);
        return this;
    }

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
    {
        return Add(new GoValueProperty("position", endValue, isRelative));
    }

    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
    {
        return Add(new GoValueProperty("localPosition", endValue, isRelative));
    }

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        return Add(new GoValueProperty("localScale", endValue, isRelative));
    }

    public GoTweenConfig eulerAngles(Vector3 endValue, bool isRelative = false)
    {
        return Add(new GoValueProperty("eulerAngles", endValue, isRelative));
    }

    public GoTweenConfig materialColor(Color endValue, GoMaterialColorType colorType = GoMaterialColorType.Color, bool isRelative = false)
    {
        return Add(new GoValueProperty(colorType, endValue, isRelative));
    }

    public GoTweenConfig shake(Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position, int frameMod = 1, bool useLocalProperties = false)
    {
        return Add(new GoShakeProperty(shakeMagnitude, shakeType, frameMod, useLocalProperties));
    }

    public GoTweenConfig positionPath(GoSpline path, bool isRelative = false, GoLookAtType lookAtType = GoLookAtType.None, Transform lookTarget = null)
    {
        return Add(new GoPathProperty("position", path, isRelative, lookAtType, lookTarget));
    }

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
    {
        return Add(new GoValueProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig vector2Prop(string propertyName, Vector2 endValue, bool isRelative = false)
    {
        return Add(new GoValueProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false)
    {
        return Add(new GoValueProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
    {
        return Add(new GoValueProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig vector3PathProp(string propertyName, GoSpline path, bool isRelative = false)
    {
        return Add(new GoPathProperty(propertyName, path, isRelative));
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public GoTweenConfig setDelay(float seconds)
    {
        delay = seconds;
        return this;
    }

    // A negative count loops forever; with PingPong each pass one way counts as one iteration.
    public GoTweenConfig setIterations(int iterations, GoLoopType loopType = GoLoopType.RestartFromBeginning)
    {
        this.iterations = iterations;
        this.loopType = loopType;
        return this;
    }

    public GoTweenConfig setUpdateType(GoUpdateType updateType)
    {
        this.updateType = updateType;
        return this;
    }

    public GoTweenConfig setId(int id)
    {
        this.id = id;
        return this;
    }

    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        onCompleteHandler = onComplete;
        return this;
    }
}
