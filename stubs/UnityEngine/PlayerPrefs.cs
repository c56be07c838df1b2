// Stand-in for the Unity engine: PlayerPrefs (typed, in memory, kept in Engine.PlayerPrefsFile when the host names one).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine;

public sealed partial class PlayerPrefs
{
    static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
    internal static string s_File;

    public static void SetInt(string key, int value) => s_Values[key] = value;
    public static void SetFloat(string key, float value) => s_Values[key] = value;
    public static void SetString(string key, string value) => s_Values[key] = value ?? "";

    public static int GetInt(string key, int defaultValue = 0) => s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0f) => s_Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
    public static string GetString(string key, string defaultValue = "") => s_Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

    public static bool HasKey(string key) => s_Values.ContainsKey(key);
    public static void DeleteKey(string key) => s_Values.Remove(key);
    public static void DeleteAll() => s_Values.Clear();

    /// <summary>Writes every key to the host's file, one a line: type letter (i, f, s), key, value, tab separated.</summary>
    public static void Save()
    {
        // With no file named, Save does nothing and the keys live only in memory until HostReset
        // or HostSetFile clears them. Unity writes them to its own per-platform store.
        if (string.IsNullOrEmpty(s_File))
        {
            return;
        }
        var sb = new StringBuilder();
        foreach (KeyValuePair<string, object> kv in s_Values)
        {
            string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
            string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
            sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
        }
        string dir = Path.GetDirectoryName(Path.GetFullPath(s_File));
        Directory.CreateDirectory(dir);
        File.WriteAllText(s_File, sb.ToString());
    }

    /// <summary>Names the file (or none) and replaces the keys in memory with the file's.</summary>
    internal static void HostSetFile(string file)
    {
        s_File = file;
        s_Values.Clear();
        if (string.IsNullOrEmpty(file) || !File.Exists(file))
        {
            return;
        }
        foreach (string line in File.ReadAllLines(file))
        {
            string[] parts = line.Split('\t');
            if (parts.Length != 3)
            {
                continue;
            }
            string key = Unescape(parts[1]), value = Unescape(parts[2]);
            if (parts[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
            {
                s_Values[key] = i;
            }
            else if (parts[0] == "f" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
            {
                s_Values[key] = f;
            }
            else if (parts[0] == "s")
            {
                s_Values[key] = value;
            }
        }
    }

    internal static void HostReset()
    {
        s_File = null;
        s_Values.Clear();
    }

    static string Escape(string s)
    {
        return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
    }

    static string Unescape(string s)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] == '\\' && i + 1 < s.Length)
            {
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            else
            {
                sb.Append(s[i]);
            }
        }
        return sb.ToString();
    }
}
