// Stand-in for Unity's immediate-mode GUI and GUILayout (editor/debug overlay): stores the colour, draws nothing.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
    }

    public static class GUILayout
    {
        public static void Label(string text)
        {
        }
    }
}
