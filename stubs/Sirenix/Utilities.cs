// Stand-in for Odin's Sirenix.Utilities: src imports the namespace and uses nothing from it.
namespace Sirenix.Utilities
{
    internal static class NamespaceMarker
    {
    }
}
