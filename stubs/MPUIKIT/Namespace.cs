// Stand-in for MPUIKIT (rounded UI images): src imports the namespace and uses nothing from it.
namespace MPUIKIT
{
    internal static class NamespaceMarker
    {
    }
}
