// Stand-in for GoKit's GoTween: tweens its target's properties over a duration, with delay, easing and loops.
using System.Collections.Generic;
using UnityEngine;

public class GoTween : AbstractGoTween
{
    public object target;
    public float duration;
    readonly float delay;
    readonly int iterations;
    readonly GoLoopType loopType;
    readonly GoEaseType easeType;
    readonly bool isFrom;
    readonly List<GoTweenProperty> properties;
    float elapsed;
    bool prepared;

    internal GoTween(object target, float duration, GoTweenConfig config, bool isFrom)
    {
        this.target = target;
        this.duration = duration;
        this.isFrom = isFrom;
        id = config.id;
        delay = config.delay;
        iterations = config.iterations;
        loopType = config.loopType;
        easeType = config.easeType;
        updateType = config.updateType;
        onCompleteHandler = config.onCompleteHandler;
        properties = new List<GoTweenProperty>(config.properties);
    }

    internal override bool Tick(float dt)
    {
        if (finished)
        {
            return false;
        }
        if (target == null || (target is Object unityTarget && unityTarget == null))
        {
            destroy();
            return false;
        }
        elapsed += dt;
        if (elapsed < delay)
        {
            return true;
        }
        if (!prepared)
        {
            prepared = true;
            properties.RemoveAll(p => !p.Prepare(target, isFrom));
        }
        float run = elapsed - delay;
        int iteration = duration > 0f ? (int)(run / duration) : 0;
        float local = duration > 0f ? run / duration - iteration : 1f;
        bool done = duration <= 0f || (iterations >= 0 && iteration >= System.Math.Max(1, iterations));
        if (done && duration > 0f)
        {
            iteration = System.Math.Max(1, iterations) - 1;
            local = 1f;
        }
        if (loopType == GoLoopType.PingPong && iteration % 2 == 1)
        {
            local = 1f - local;
        }
        float eased = GoEase.Evaluate(easeType, local);
        foreach (GoTweenProperty property in properties)
        {
            property.Apply(eased);
        }
        if (done)
        {
            Complete();
            return false;
        }
        return true;
    }
}
