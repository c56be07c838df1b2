// Stand-in for the Unity engine: Time (simulated: advanced by the host's Engine.Step).
namespace UnityEngine;

public sealed partial class Time
{
    internal static float s_Time, s_DeltaTime, s_UnscaledTime, s_UnscaledDeltaTime, s_FixedTime;
    internal static int s_FrameCount;
    internal static bool s_InFixedStep;

    /// <summary>Scaled time at the start of this frame (the fixed step's time inside FixedUpdate).</summary>
    public static float time => s_InFixedStep ? s_FixedTime : s_Time;
    public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;
    public static float unscaledTime => s_UnscaledTime;
    public static float unscaledDeltaTime => s_UnscaledDeltaTime;
    /// <summary>
    /// This stub simulates it as equal to unscaledTime, while in Unity it is wall-clock time that
    /// also advances within a frame.
    /// </summary>
    public static float realtimeSinceStartup => s_UnscaledTime;
    public static float fixedTime => s_FixedTime;
    public static int frameCount => s_FrameCount;
    public static float timeScale { get; set; } = 1f;
    public static float fixedDeltaTime { get; set; } = 0.02f;

    internal static void HostBeginFrame(float dt)
    {
        s_FrameCount++;
        s_UnscaledDeltaTime = dt;
        s_UnscaledTime += dt;
        s_DeltaTime = dt * timeScale;
        s_Time += s_DeltaTime;
    }

    internal static void HostReset()
    {
        s_Time = s_DeltaTime = s_UnscaledTime = s_UnscaledDeltaTime = s_FixedTime = 0f;
        s_FrameCount = 0;
        s_InFixedStep = false;
        timeScale = 1f;
        fixedDeltaTime = 0.02f;
    }
}
