using UnityEngine;

namespace MelleLio.Engine.Saves
{
    public static class TransformSaveUtils
    {
        // A hash of the transform's scene and hierarchy path: the same object gets the same id in every run
        // (siblings of one name, as a volume's spawned copies, by their order among them)
        public static string GetIdOfTransform(this Transform transform)
        {
            string path = NameOf(transform);
            for (Transform parent = transform.parent; parent != null; parent = parent.parent)
            {
                path = NameOf(parent) + "/" + path;
            }
            path = transform.gameObject.scene.name + ":" + path;

            ulong hash = 14695981039346656037UL;
            foreach (char c in path)
            {
                hash = (hash ^ c) * 1099511628211UL;
            }
            return hash.ToString("x16");
        }

        private static string NameOf(Transform transform)
        {
            int same = 0;
            for (int i = 0; transform.parent != null && transform.parent.GetChild(i) != transform; i++)
            {
                same += transform.parent.GetChild(i).name == transform.name ? 1 : 0;
            }
            return same == 0 ? transform.name : transform.name + "#" + same;
        }
    }
}
