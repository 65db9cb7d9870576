// Stand-in for Unity's UnityEngine.AI navigation: no mesh is baked, every position counts as on the mesh (resting on a Terrain
// where one lies under it); agents are only switched on and off.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        private static readonly List<string> Areas = new List<string> { "Walkable", "Not Walkable", "Jump" };

        // Unity's three built-in areas, then each other name asked for gets the next free index, as if the project had defined it.
        public static int GetAreaFromName(string areaName)
        {
            int index = Areas.IndexOf(areaName);
            if (index < 0 && Areas.Count < 32)
            {
                Areas.Add(areaName);
                index = Areas.Count - 1;
            }
            return index;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = Project(sourcePosition) };
            return areaMask != 0 && Vector3.Distance(sourcePosition, hit.position) <= maxDistance;
        }

        private static Vector3 Project(Vector3 position)
        {
            foreach (Terrain terrain in Object.FindObjectsOfType<Terrain>())
            {
                if (terrain.Covers(position))
                {
                    return new Vector3(position.x, terrain.transform.position.y + terrain.SampleHeight(position), position.z);
                }
            }
            return position;
        }
    }

    // The game only switches its agents on and off; nothing is moved by them.
    public sealed class NavMeshAgent : Behaviour
    {
    }
}
