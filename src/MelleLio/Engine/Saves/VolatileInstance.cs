using UnityEngine;

namespace MelleLio.Engine.Saves
{
    // Marks an object spawned at runtime (not part of a scene): it is destroyed instead of emptied
    public class VolatileInstance : MonoBehaviour
    {
    }
}
