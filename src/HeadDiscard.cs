/*
 * Each LateUpdate, publishes a world-space sphere (position plus offset, radius) as global shader
 * values; the gizmo draws the same sphere in the editor.
 */
using UnityEngine;

public class HeadDiscard : MonoBehaviour
{
    [SerializeField]
    private float radius = 1f;
    [SerializeField]
    private Vector3 offset;

    private void LateUpdate()
    {
        Shader.SetGlobalFloat("_HeadDiscardRadius", radius);
        Shader.SetGlobalVector("_HeadDiscardPos", transform.position + offset);
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position + offset, radius);
    }
}
