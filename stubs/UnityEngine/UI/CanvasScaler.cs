// Stand-in for Unity's CanvasScaler: stores the scale factor (1 unless set).
namespace UnityEngine.UI
{
    public class CanvasScaler : MonoBehaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }
}
