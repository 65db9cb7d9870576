// Stand-in for Unity's GraphicRaycaster: a component the code only switches on and off.
namespace UnityEngine.UI
{
    public class GraphicRaycaster : MonoBehaviour
    {
    }
}
