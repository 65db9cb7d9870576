// Stand-in for Unity's LayoutGroup: the base of layout components; no layout is computed.
namespace UnityEngine.UI
{
    public abstract class LayoutGroup : MonoBehaviour
    {
    }
}
