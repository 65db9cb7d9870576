// Stand-in for the Procedural UI Image package: src imports the namespace and uses nothing from it.
namespace UnityEngine.UI.ProceduralImage
{
    internal static class NamespaceMarker
    {
    }
}
