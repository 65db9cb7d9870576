/*
 * Extension methods that destroy every child of a transform. Each walks from the last index down,
 * so DestroyImmediate, which removes a child at once, never shifts an index still to be visited.
 */
using UnityEngine;

public static class TransformUtil
{
    public static void DestroyAllChildren(this Transform transform)
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(transform.GetChild(i).gameObject);
        }
    }

    public static void DestroyAllChildrenImmediate(this Transform transform)
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Object.DestroyImmediate(transform.GetChild(i).gameObject);
        }
    }
}
