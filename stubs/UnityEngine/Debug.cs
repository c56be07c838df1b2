// Stand-in for the Unity engine: Debug (the log goes to standard error).
using System;

namespace UnityEngine;

public sealed partial class Debug
{
    public static void Log(object message) => Write("", message, null);
    public static void Log(object message, Object context) => Write("", message, context);
    public static void LogWarning(object message) => Write("Warning: ", message, null);
    public static void LogWarning(object message, Object context) => Write("Warning: ", message, context);
    public static void LogError(object message) => Write("Error: ", message, null);
    public static void LogError(object message, Object context) => Write("Error: ", message, context);
    public static void LogException(Exception exception) => Write("Exception: ", exception, null);
    public static void LogException(Exception exception, Object context) => Write("Exception: ", exception, context);

    static void Write(string prefix, object message, Object context)
    {
        string text = message == null ? "Null" : message.ToString();
        // Unity keeps context for the editor to highlight; this stub appends it to the message
        // text instead.
        Console.Error.WriteLine(context is null ? prefix + text : prefix + text + " [" + context + "]");
    }
}
