// Stand-in for the UnityEngine.Animations and UnityEngine.TextCore namespaces: src only names them in `using` directives and uses nothing from them.
namespace UnityEngine.Animations
{
    // Placeholder so that `using UnityEngine.Animations;` compiles.
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.TextCore
{
    // Placeholder so that `using UnityEngine.TextCore;` compiles.
    internal static class NamespacePlaceholder
    {
    }
}
