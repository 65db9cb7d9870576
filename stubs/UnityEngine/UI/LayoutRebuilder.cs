// Stand-in for Unity's LayoutRebuilder: there is no layout to rebuild, so a rebuild does nothing.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
