// Stand-in for Unity's Graphic: the base of drawn UI elements; stores its colour, draws nothing.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
