/*
 * Each physics step, activates the chunks whose colliders overlap a proximityBounds cube around
 * this object and deactivates those inside the larger bufferBounds cube but outside the inner one;
 * chunks beyond the buffer are left as they are.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeformableClient : MonoBehaviour
{
	public float proximityBounds;
	public float bufferBounds;
	public LayerMask layerMask;

	private void FixedUpdate()
	{
		// OverlapBox takes half extents, so proximityBounds 20 gives a 20-unit cube, matching the
		// gizmo.
		List<Collider> cols = new List<Collider>(Physics.OverlapBox(gameObject.transform.position, Vector3.one * proximityBounds / 2, Quaternion.identity, layerMask));
		List<Collider> colsBuffer = new List<Collider>(Physics.OverlapBox(gameObject.transform.position, Vector3.one * bufferBounds / 2, Quaternion.identity, layerMask));

		for (int i = 0; i < cols.Count; i++) {
			colsBuffer.Remove(cols[i]);
		}
		
		for (int i = 0; i < colsBuffer.Count; i++) {
			var cc = colsBuffer[i].GetComponent<DeformableChunk>();

			if (cc == null) {
				Debug.LogError("Chunk component is missing");
				return;
			}
			cc.OnDeactivateChunk();
		}

		for (int i = 0; i < cols.Count; i++) {
			var cc = cols[i].GetComponent<DeformableChunk>();

			if (cc == null) {
				Debug.LogError("Chunk component is missing");
				return;
			}
			cc.OnActivateChunk();
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(transform.position, Vector3.one * proximityBounds);
	}
}
