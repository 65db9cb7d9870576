// Stand-in for Unity's Canvas: stores its settings; nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public bool pixelPerfect { get; set; }

        public int sortingOrder { get; set; }

        public static void ForceUpdateCanvases()
        {
        }
    }
}
