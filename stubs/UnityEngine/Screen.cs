// Stand-in for the Unity engine: Screen, ScreenOrientation and DeviceOrientation.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        AutoRotation,
        Landscape = LandscapeLeft
    }

    public enum DeviceOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        FaceUp,
        FaceDown
    }

    public static partial class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        public static bool fullScreen { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Takes effect at once here; Unity applies the new resolution only after the current
            // frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void HostSetSize(int w, int h)
        {
            width = w;
            height = h;
        }
    }
}
