/*
 * Spawns a light prefab above the terrain a set distance ahead of this object when the event
 * begins.
 */
using UnityEngine;

public class ScriptedEventAdrenalineRush : MonoBehaviour
{
    public float distanceToSpawn = 500f;
    public float lightPrefabHeightFromGround = 30f;
    public LayerMask layerTerrain = new LayerMask();

    [Space]
    public GameObject lightPrefab = null;

    public void OnEventBegins()
    {
        // The ray starts 2000 units above the point 500 units ahead and reaches 4000 units down,
        // so it finds terrain up to 2000 units above or below that point; with no hit, nothing
        // spawns.
        if (Physics.Raycast(transform.position + transform.forward * distanceToSpawn + Vector3.up * 2000f, Vector3.down, out RaycastHit hitInfo, 4000f, layerTerrain))
        {
            GameObject go = Instantiate(lightPrefab);
            go.transform.position = hitInfo.point;
            go.transform.position += Vector3.up * lightPrefabHeightFromGround;
        }
    }
}
