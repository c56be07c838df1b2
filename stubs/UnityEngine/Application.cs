// Stand-in for the Unity engine: Application (level loading from host-registered scene builders, platform, quit, URLs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.NetworkInformation;

namespace UnityEngine;

public enum RuntimePlatform
{
    OSXEditor = 0,
    OSXPlayer = 1,
    WindowsPlayer = 2,
    WindowsEditor = 7,
    IPhonePlayer = 8,
    Android = 11,
    LinuxPlayer = 13
}

public enum NetworkReachability
{
    NotReachable = 0,
    ReachableViaCarrierDataNetwork = 1,
    ReachableViaLocalAreaNetwork = 2
}

public enum SystemLanguage
{
    Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
    Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
    Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
    Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
}

public sealed partial class Application
{
    sealed class PendingLoad
    {
        public string Name;
        public bool Additive;
        public int Frame;
        public AsyncOperation Operation;
    }

    internal static readonly List<string> s_SceneNames = new List<string>();
    internal static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
    static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
    internal static RuntimePlatform? s_Platform;

    public static int loadedLevel { get; private set; } = -1;
    public static string loadedLevelName { get; private set; } = "";
    public static bool isLoadingLevel => s_Pending.Count > 0;
    /// <summary>
    /// These are fixed values here; in Unity, isEditor is true inside the editor, and isPlaying is
    /// false there outside play mode.
    /// </summary>
    public static bool isEditor => false;
    public static bool isPlaying => true;

    /// <summary>A desktop player for this machine unless the host set another.</summary>
    public static RuntimePlatform platform =>
        s_Platform ?? (OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer);

    internal static NetworkReachability? s_Reachability;

    public static NetworkReachability internetReachability => s_Reachability ??
        (NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);

    /// <summary>The language of the user's culture (English for the invariant culture).</summary>
    public static SystemLanguage systemLanguage
    {
        get
        {
            CultureInfo c = CultureInfo.CurrentUICulture;
            while (!c.IsNeutralCulture && !Equals(c.Parent, CultureInfo.InvariantCulture) && !Equals(c, CultureInfo.InvariantCulture))
            {
                c = c.Parent;
            }
            if (Equals(c, CultureInfo.InvariantCulture))
            {
                return SystemLanguage.English;
            }
            string english = c.EnglishName.Split(' ', '(')[0];
            return Enum.TryParse(english, out SystemLanguage lang) ? lang : SystemLanguage.Unknown;
        }
    }

    /// <summary>During a frame the load happens at the frame's end; from the host outside a frame, at once.</summary>
    public static void LoadLevel(string name)
    {
        Request(name, false);
    }

    public static void LoadLevel(int index)
    {
        if (index < 0 || index >= s_SceneNames.Count)
        {
            Debug.LogError("Application.LoadLevel: level index " + index + " is out of range.");
            return;
        }
        LoadLevel(s_SceneNames[index]);
    }

    public static void LoadLevelAdditive(string name)
    {
        Request(name, true);
    }

    /// <summary>Completes at the end of a later frame; isLoadingLevel stays true until then.</summary>
    public static AsyncOperation LoadLevelAdditiveAsync(string name)
    {
        var op = new AsyncOperation();
        s_Pending.Add(new PendingLoad { Name = name, Additive = true, Frame = Time.frameCount, Operation = op });
        return op;
    }

    static void Request(string name, bool additive)
    {
        if (Engine.s_InFrame)
        {
            s_Pending.Add(new PendingLoad { Name = name, Additive = additive, Frame = -1 });
        }
        else
        {
            Load(name, additive);
        }
    }

    /// <summary>End of frame: performs the loads that are due, in order.</summary>
    internal static void HostRunPendingLoads()
    {
        while (s_Pending.Count > 0 && s_Pending[0].Frame < Time.frameCount)
        {
            PendingLoad p = s_Pending[0];
            s_Pending.RemoveAt(0);
            Load(p.Name, p.Additive);
            if (p.Operation != null)
            {
                // Progress is set only here, to 1, when the load runs; Unity's AsyncOperation
                // reports progress as the load advances.
                p.Operation.progress = 1f;
                p.Operation.isDone = true;
            }
        }
    }

    static void Load(string name, bool additive)
    {
        int index = s_SceneNames.IndexOf(name);
        if (index < 0)
        {
            // Unity refuses a level that is not in the build settings and logs an error; this stub
            // instead registers the name and loads an empty level.
            Debug.LogWarning("Level '" + name + "' was not registered by the host; it loads empty.");
            s_SceneNames.Add(name);
            index = s_SceneNames.Count - 1;
        }
        if (!additive)
        {
            foreach (GameObject go in Object.HostAll<GameObject>())
            {
                if (go.m_Transform.m_Parent is null && !go.m_Keep && !go.m_Template && !go.m_Dead)
                {
                    Object.DestroyNow(go);
                }
            }
        }
        s_Builders.TryGetValue(name, out Action build);
        MonoBehaviour.s_Suspend++;
        try
        {
            build?.Invoke();
        }
        finally
        {
            MonoBehaviour.s_Suspend--;
        }
        foreach (GameObject go in Object.HostAll<GameObject>())
        {
            if (go.m_Transform.m_Parent is null)
            {
                MonoBehaviour.Refresh(go);
            }
        }
        if (!additive)
        {
            loadedLevel = index;
            loadedLevelName = name;
        }
        MonoBehaviour.SendToAll("OnLevelWasLoaded", index);
    }

    /// <summary>Raises OnApplicationQuit, saves PlayerPrefs and records the request in Engine.QuitRequested.</summary>
    public static void Quit()
    {
        MonoBehaviour.SendToAll("OnApplicationQuit", null);
        PlayerPrefs.Save();
        Engine.QuitRequested = true;
    }

    public static void OpenURL(string url)
    {
        // Nothing is opened: the URL is recorded and printed, where Unity hands it to the system
        // to open.
        Engine.OpenedUrls.Add(url);
        Console.WriteLine("OpenURL: " + url);
    }

    internal static void HostReset()
    {
        s_SceneNames.Clear();
        s_Builders.Clear();
        s_Pending.Clear();
        s_Platform = null;
        s_Reachability = null;
        loadedLevel = -1;
        loadedLevelName = "";
    }
}
