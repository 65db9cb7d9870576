// Stand-in for Unity's VerticalLayoutGroup: the concrete LayoutGroup a scene puts on a list; no layout is computed.
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : LayoutGroup
    {
    }
}
