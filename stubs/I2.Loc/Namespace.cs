// Stand-in for I2 Localization: src imports the namespace and uses nothing from it.
namespace I2.Loc
{
    internal static class NamespaceMarker
    {
    }
}
