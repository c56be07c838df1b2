// Stand-in for iTween: each tween is an iTween component on its target, advanced in Update and removed when done.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Unlike iTween's EaseType, this one has no spring or punch member, so parsing those names
    /// throws here.
    /// </summary>
    public enum EaseType
    {
        linear,
        easeInSine, easeOutSine, easeInOutSine,
        easeInQuad, easeOutQuad, easeInOutQuad,
        easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint,
        easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc,
        easeInElastic, easeOutElastic, easeInOutElastic,
        easeInBack, easeOutBack, easeInOutBack,
        easeInBounce, easeOutBounce, easeInOutBounce
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    string kind;
    Hashtable args;
    float time = 1f, delay, elapsed;
    GoEaseType ease = GoEaseType.ExpoOut;
    LoopType loop;
    bool ignoreTimeScale, started;
    Vector3 startScale, toScale;
    Renderer[] renderers;
    Color[] startColors;

    // Keys are matched without regard to case, as iTween does.
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        // An odd trailing argument is dropped here, where iTween logs an error and returns null.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, "scale", args);
    }

    public static void ColorTo(GameObject target, Color color, float time)
    {
        Launch(target, "color", Hash("color", color, "time", time));
    }

    public static void FadeTo(GameObject target, float alpha, float time)
    {
        Launch(target, "fade", Hash("alpha", alpha, "time", time));
    }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        Launch(target, "punchscale", Hash("amount", amount, "time", time));
    }

    // A new tween replaces any running tween of the same kind on the target.
    static void Launch(GameObject target, string kind, Hashtable args)
    {
        if (target == null)
        {
            return;
        }
        args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
        foreach (iTween running in target.GetComponents<iTween>())
        {
            if (running.kind == kind)
            {
                Destroy(running);
                running.kind = null;
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        // Only "time" sets the duration; iTween also accepts "speed" instead, which this stub
        // ignores.
        if (args.Contains("time"))
        {
            tween.time = Convert.ToSingle(args["time"]);
        }
        if (args.Contains("delay"))
        {
            tween.delay = Convert.ToSingle(args["delay"]);
        }
        if (args.Contains("easetype"))
        {
            object e = args["easetype"];
            tween.ease = ToGoEase(e is EaseType ? (EaseType)e : (EaseType)Enum.Parse(typeof(EaseType), e.ToString(), true));
        }
        if (args.Contains("looptype"))
        {
            object l = args["looptype"];
            tween.loop = l is LoopType ? (LoopType)l : (LoopType)Enum.Parse(typeof(LoopType), l.ToString(), true);
        }
        tween.ignoreTimeScale = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
    }

    static GoEaseType ToGoEase(EaseType type)
    {
        return (GoEaseType)(int)type;
    }

    void Update()
    {
        if (kind == null)
        {
            return;
        }
        elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (elapsed < delay)
        {
            return;
        }
        if (!started)
        {
            started = true;
            Begin();
            // Only onstart and oncomplete are sent; iTween also calls onupdate every frame, which
            // this stub never does.
            Send("onstart");
        }
        float run = (elapsed - delay) / Mathf.Max(time, 0.0001f);
        bool done = loop == LoopType.none && run >= 1f;
        float t = done ? 1f : run - Mathf.Floor(run);
        if (loop == LoopType.pingPong && ((int)run) % 2 == 1)
        {
            t = 1f - t;
        }
        Apply(t);
        if (done)
        {
            kind = null;
            Destroy(this);
            Send("oncomplete");
        }
    }

    void Begin()
    {
        startScale = transform.localScale;
        if (kind == "scale")
        {
            // Reads only "scale"; iTween also accepts separate "x", "y" and "z" values, which are
            // ignored here.
            object to = args["scale"];
            toScale = to is Transform ? ((Transform)to).localScale : (Vector3)to;
        }
        else if (kind == "punchscale")
        {
            toScale = (Vector3)args["amount"];
        }
        else
        {
            // Children are always included here; iTween reads an "includechildren" flag, true
            // unless set false.
            renderers = GetComponentsInChildren<Renderer>();
            startColors = new Color[renderers.Length];
            for (int i = 0; i < renderers.Length; i++)
            {
                startColors[i] = renderers[i].material.color;
            }
        }
    }

    void Apply(float t)
    {
        float e = GoEase.Evaluate(ease, t);
        if (kind == "scale")
        {
            transform.localScale = startScale + (toScale - startScale) * e;
        }
        else if (kind == "punchscale")
        {
            // A shake that swings towards the amount first and dies away, ending where it began.
            float swing = t >= 1f ? 0f : Mathf.Sin(t * Mathf.PI * 6f) * (1f - t) * (1f - t);
            transform.localScale = startScale + toScale * swing;
        }
        else
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] == null)
                {
                    continue;
                }
                Color from = startColors[i];
                Color to = from;
                if (kind == "color")
                {
                    to = (Color)args["color"];
                }
                else
                {
                    to.a = Convert.ToSingle(args["alpha"]);
                }
                renderers[i].material.color = from + (to - from) * e;
            }
        }
    }

    // Calls back by name on the "<key>target" object (this one by default) with "<key>params".
    void Send(string key)
    {
        if (!args.Contains(key))
        {
            return;
        }
        var receiver = args[key + "target"] as GameObject ?? gameObject;
        if (args.Contains(key + "params"))
        {
            receiver.SendMessage((string)args[key], args[key + "params"], SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            receiver.SendMessage((string)args[key], SendMessageOptions.DontRequireReceiver);
        }
    }
}
