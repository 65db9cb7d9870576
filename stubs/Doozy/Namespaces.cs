// Stand-in for Doozy's Extensions and Utils.ColorModels namespaces: src imports them but uses nothing from them.
namespace Doozy.Engine.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Doozy.Engine.Utils.ColorModels
{
    internal static class NamespaceMarker
    {
    }
}
