using UnityEngine;

namespace MelleLio.Engine.Saves
{
    public static class TransformSaveUtils
    {
        // A hash of the transform's scene and hierarchy path: the same object gets the same id in every run
        public static string GetIdOfTransform(this Transform transform)
        {
            string path = transform.name;
            for (Transform parent = transform.parent; parent != null; parent = parent.parent)
            {
                path = parent.name + "/" + path;
            }
            path = transform.gameObject.scene.name + ":" + path;

            ulong hash = 14695981039346656037UL;
            foreach (char c in path)
            {
                hash = (hash ^ c) * 1099511628211UL;
            }
            return hash.ToString("x16");
        }
    }
}
