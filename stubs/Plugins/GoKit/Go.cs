// Stand-in for GoKit's Go: starts, finds and kills tweens, and runs them each frame from a hidden
// GameObject kept across level loads.
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
    public static GoLogLevel logLevel = GoLogLevel.Warn;
    static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();
    static Go instance;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        return Add(new GoTween(target, duration, config, false));
    }

    public static GoTween from(object target, float duration, GoTweenConfig config)
    {
        return Add(new GoTween(target, duration, config, true));
    }

    public static void killAllTweensWithTarget(object target)
    {
        foreach (GoTween tween in tweensWithTarget(target))
        {
            tween.destroy();
        }
    }

    public static List<GoTween> tweensWithTarget(object target)
    {
        var found = new List<GoTween>();
        foreach (AbstractGoTween tween in tweens)
        {
            var goTween = tween as GoTween;
            if (goTween != null && !goTween.finished && goTween.target == target)
            {
                found.Add(goTween);
            }
        }
        return found;
    }

    public static List<AbstractGoTween> tweensWithId(int id)
    {
        return tweens.FindAll(t => t.id == id && !t.finished);
    }

    internal static void Log(string message)
    {
        if (logLevel != GoLogLevel.None)
        {
            Debug.LogWarning(message);
        }
    }

    static GoTween Add(GoTween tween)
    {
        if (instance == null)
        {
            tweens.Clear();
            var host = new GameObject("GoKit");
            host.hideFlags = HideFlags.HideInHierarchy;
            DontDestroyOnLoad(host);
            instance = host.AddComponent<Go>();
        }
        tweens.Add(tween);
        return tween;
    }

    static void Run(GoUpdateType type, float dt)
    {
        foreach (AbstractGoTween tween in tweens.ToArray())
        {
            if (tween.updateType == type && !tween.Tick(dt))
            {
                tweens.Remove(tween);
            }
        }
        tweens.RemoveAll(t => t.finished);
    }

    void Update()
    {
        Run(GoUpdateType.Update, Time.deltaTime);
        Run(GoUpdateType.TimeScaleIndependentUpdate, Time.unscaledDeltaTime);
    }

    void LateUpdate()
    {
        Run(GoUpdateType.LateUpdate, Time.deltaTime);
    }

    void FixedUpdate()
    {
        Run(GoUpdateType.FixedUpdate, Time.fixedDeltaTime);
    }
}
