/*
 * Marks a sphere of water holding a list of fish with stock counts, and keeps itself registered
 * with FishManager while enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishManagerVolume : MonoBehaviour 
{
	#region Methods
	private void OnEnable()
	{
		FishManager.RegisterVolume(this);
	}

	private void OnDisable()
	{
		FishManager.DeregisterVolume(this);
	}

    private void OnDrawGizmos()
    {
		Gizmos.color = new Color(1, 1, 0, 0.5f);
		Gizmos.DrawSphere(transform.position, volumeRadius);
    }
    #endregion

    #region Variables
    /// <summary>
    /// Reach from the transform's position; FishManager.Evaluate needs a distance strictly below
    /// it.
    /// </summary>
    public float volumeRadius;
	public List<Fish> volumeFishGroups = new List<Fish>();
	#endregion
}
