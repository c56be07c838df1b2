// Stand-in for the Unity engine: GUI, GUILayout and Gizmos (immediate-mode drawing; nothing is drawn here).
namespace UnityEngine
{
    public static partial class GUI
    {
        public static void Label(Rect position, string text)
        {
        }
    }

    public static partial class GUILayout
    {
        // No one can click an undrawn button.
        public static bool Button(string text)
        {
            return false;
        }
    }

    public static partial class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
