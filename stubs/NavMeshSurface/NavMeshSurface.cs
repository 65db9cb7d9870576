// Stand-in for Unity's NavMeshComponents surface (package, not the engine): a component the AI volumes require; bakes nothing.
namespace UnityEngine.AI
{
    public class NavMeshSurface : MonoBehaviour
    {
    }

    public enum NavMeshCollectGeometry
    {
        PhysicsColliders
    }
}
