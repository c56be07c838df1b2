// Stand-in for the Unity engine: Resources (host-registered prefabs, then files under folders named Resources) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine;

public partial class TextAsset : Object
{
    byte[] m_Bytes = new byte[0];
    string m_Text = "";

    public TextAsset(string text)
    {
        m_Text = text ?? "";
        m_Bytes = Encoding.UTF8.GetBytes(m_Text);
    }

    internal TextAsset(string name, byte[] bytes)
    {
        m_Name = name;
        m_Bytes = bytes;
        using var reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true);
        m_Text = reader.ReadToEnd();
    }

    public string text => m_Text;
    public byte[] bytes => m_Bytes;

    public override string ToString()
    {
        return m_Text;
    }
}

public sealed partial class Resources
{
    internal static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
    static readonly Dictionary<string, TextAsset> s_Files = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);
    static List<string> s_Folders;
    static string s_FoldersRoot;

    public static Object Load(string path)
    {
        return Load(path, typeof(Object));
    }

    public static T Load<T>(string path) where T : Object
    {
        return Load(path, typeof(T)) as T;
    }

    /// <summary>
    /// A prefab the host registered under the path (the template itself, or its component of the type asked),
    /// else a file "path.*" under any folder named Resources below Engine.ProjectRoot, as a TextAsset.
    /// </summary>
    public static Object Load(string path, Type systemTypeInstance)
    {
        if (s_Prefabs.TryGetValue(path, out GameObject template) && !template.m_Dead)
        {
            if (systemTypeInstance.IsInstanceOfType(template))
            {
                return template;
            }
            return typeof(Component).IsAssignableFrom(systemTypeInstance) ? template.GetComponent(systemTypeInstance) : null;
        }
        // Past the registered prefabs, only a TextAsset can come back, and any other requested
        // type gives null. Unity also loads prefabs, textures, audio and other asset kinds
        // straight from Resources folders.
        if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
        {
            return null;
        }
        if (s_Files.TryGetValue(path, out TextAsset cached) && !cached.m_Dead)
        {
            return cached;
        }
        string file = FindFile(path);
        if (file == null)
        {
            return null;
        }
        var asset = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
        s_Files[path] = asset;
        return asset;
    }

    static string FindFile(string path)
    {
        string root = Engine.ProjectRoot;
        if (s_Folders == null || s_FoldersRoot != root)
        {
            var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, MatchCasing = MatchCasing.CaseSensitive };
            s_Folders = new List<string>(Directory.EnumerateDirectories(root, "Resources", options));
            s_Folders.Sort(StringComparer.Ordinal);
            s_FoldersRoot = root;
        }
        string[] parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
        foreach (string folder in s_Folders)
        {
            string dir = folder;
            for (int i = 0; i < parts.Length - 1 && dir != null; i++)
            {
                dir = Match(Directory.GetDirectories(dir), parts[i], false);
            }
            string file = dir == null ? null : Match(Directory.GetFiles(dir), parts[parts.Length - 1], true);
            if (file != null)
            {
                return file;
            }
        }
        return null;
    }

    static string Match(string[] entries, string name, bool withoutExtension)
    {
        Array.Sort(entries, StringComparer.Ordinal);
        foreach (string e in entries)
        {
            string n = withoutExtension ? Path.GetFileNameWithoutExtension(e) : Path.GetFileName(e);
            if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase) && !e.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
            {
                return e;
            }
        }
        return null;
    }

    public static void UnloadAsset(Object assetToUnload)
    {
        foreach (KeyValuePair<string, TextAsset> kv in s_Files)
        {
            if (ReferenceEquals(kv.Value, assetToUnload))
            {
                s_Files.Remove(kv.Key);
                return;
            }
        }
    }

    /// <summary>
    /// Unloads nothing and returns an operation that is already finished, whereas Unity frees
    /// unreferenced assets in the background.
    /// </summary>
    public static AsyncOperation UnloadUnusedAssets()
    {
        return new AsyncOperation { isDone = true, progress = 1f };
    }

    internal static void HostReset()
    {
        s_Prefabs.Clear();
        s_Files.Clear();
        s_Folders = null;
    }
}
