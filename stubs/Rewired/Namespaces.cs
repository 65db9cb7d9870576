// Stand-in for Rewired's UI and Demos namespaces: src imports them but uses nothing from them.
namespace Rewired.UI
{
    internal static class NamespaceMarker
    {
    }
}

namespace Rewired.Demos
{
    internal static class NamespaceMarker
    {
    }
}
