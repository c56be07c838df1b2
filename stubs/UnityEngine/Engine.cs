// Stand-in for the Unity engine: the host's part (scenes, prefabs, running frames, input, reset). Not a Unity API.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public static partial class Engine
{
    internal static bool s_InFrame;
    static string s_ProjectRoot;

    /// <summary>The folder searched (recursively) for folders named Resources; the current folder unless set.</summary>
    public static string ProjectRoot
    {
        get { return s_ProjectRoot ?? Directory.GetCurrentDirectory(); }
        set { s_ProjectRoot = value; }
    }

    /// <summary>The file PlayerPrefs are kept in (null: memory only). Setting it loads the file's keys.</summary>
    public static string PlayerPrefsFile
    {
        get { return PlayerPrefs.s_File; }
        set { PlayerPrefs.HostSetFile(value); }
    }

    public static readonly List<string> OpenedUrls = new List<string>();
    public static readonly List<string> PlayedMovies = new List<string>();

    /// <summary>Set by Application.Quit.</summary>
    public static bool QuitRequested { get; internal set; }

    /// <summary>What a scene holds: the builder runs on each load of it; Awake and OnEnable run once it returns.</summary>
    public static void RegisterScene(string name, Action build)
    {
        if (!Application.s_SceneNames.Contains(name))
        {
            Application.s_SceneNames.Add(name);
        }
        Application.s_Builders[name] = build;
    }

    /// <summary>A prefab for Resources.Load: the template is kept inactive (so it never runs); Instantiate gives an active copy.</summary>
    public static void RegisterPrefab(string resourcePath, GameObject template)
    {
        template.SetActive(false);
        template.m_Template = true;
        Resources.s_Prefabs[resourcePath] = template;
    }

    /// <summary>
    /// One frame: input edges; Start for new behaviours; fixed steps (FixedUpdate, physics and triggers,
    /// WaitForFixedUpdate); Update; invokes; coroutines; LateUpdate; WaitForEndOfFrame; destroys; level loads.
    /// </summary>
    public static void Step(float deltaTime = 1f / 60f)
    {
        if (s_InFrame)
        {
            throw new InvalidOperationException("Engine.Step was called during a frame.");
        }
        s_InFrame = true;
        try
        {
            Time.HostBeginFrame(deltaTime);
            Input.HostBeginFrame();
            MonoBehaviour.RunStarts();
            while (Time.fixedDeltaTime > 0f && Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-5f)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    MonoBehaviour.RunAll("FixedUpdate");
                    Physics.HostFixedStep(Time.fixedDeltaTime);
                    Coroutine.Run(Coroutine.Phase.Fixed);
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
            }
            MonoBehaviour.RunStarts();
            MonoBehaviour.RunAll("Update");
            MonoBehaviour.RunInvokes();
            Coroutine.Run(Coroutine.Phase.Update);
            MonoBehaviour.RunAll("LateUpdate");
            Coroutine.Run(Coroutine.Phase.EndOfFrame);
            Object.HostRunDestroyQueue();
            Application.HostRunPendingLoads();
            Object.HostCompact();
        }
        finally
        {
            s_InFrame = false;
        }
    }

    public static void Run(float seconds, float deltaTime = 1f / 60f)
    {
        int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
        for (int i = 0; i < frames; i++)
        {
            Step(deltaTime);
        }
    }

    /// <summary>Sends OnApplicationPause(paused) to every behaviour, as when the player is sent to the background.</summary>
    public static void Pause(bool paused)
    {
        MonoBehaviour.SendToAll("OnApplicationPause", paused);
    }

    /// <summary>
    /// Back to a blank start: every object dropped (no messages), scenes, prefabs, PlayerPrefs in memory (the file
    /// stays; PlayerPrefsFile is cleared), time, input, random, physics, screen size, platform, URLs, movies.
    /// </summary>
    public static void Reset()
    {
        Object.HostReset();
        MonoBehaviour.HostClear();
        Application.HostReset();
        Resources.HostReset();
        PlayerPrefs.HostReset();
        Time.HostReset();
        Input.HostReset();
        Random.HostReset();
        Physics.HostReset();
        Screen.HostSetSize(1024, 768);
        OpenedUrls.Clear();
        PlayedMovies.Clear();
        QuitRequested = false;
        s_InFrame = false;
    }

    public static void SetKey(KeyCode key, bool held) => Input.HostSetKey(key, held);
    public static void SetMouseButton(int button, bool held) => Input.HostSetMouseButton(button, held);
    public static void SetMousePosition(Vector3 position) => Input.HostSetMousePosition(position);
    public static void SetTouches(params Touch[] touches) => Input.HostSetTouches(touches);
    public static void SetAxis(string name, float value) => Input.HostSetAxis(name, value);
    public static void SetKeyboardText(string text) => Input.HostSetKeyboardText(text);
    public static void SetDeviceOrientation(DeviceOrientation orientation) => Input.HostSetDeviceOrientation(orientation);
    public static void SetScreenSize(int width, int height) => Screen.HostSetSize(width, height);
    public static void SetPlatform(RuntimePlatform platform) => Application.s_Platform = platform;
    public static void SetInternetReachability(NetworkReachability reachability) => Application.s_Reachability = reachability;
}
