/*
 * Keeps the scene's list of fish volumes and answers which volume, if any, holds a position.
 * Volumes add and remove themselves as they enable and disable, and FishHole queries by position
 * when rolling for a bite.
 */
using Sirenix.OdinInspector;
using System;
using MelleLio.Game.Survivor.Equipment;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FishManager : MonoBehaviour 
{
	#region Variables
	private static FishManager instance;
	/// <summary>
	/// Found lazily with FindObjectOfType on first use and cached; it stays null if the scene has
	/// no manager.
	/// </summary>
	public static FishManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<FishManager>();
			}

			return instance;
		}	
	}
	#endregion

	#region Methods
	public static void RegisterVolume(FishManagerVolume volume)
	{
		// A missing manager is logged and the volume is not registered.
		if (Instance == null)
		{
			Debug.LogError("[FishMan] Failed to register volume. Manager instance is missing");
			return;
		}

		Instance.OnRegisterVolume(volume);
	}
	
	public static void DeregisterVolume(FishManagerVolume volume)
	{
		if (Instance == null)
		{
			Debug.LogError("[FishMan] Failed to deregister volume. Manager instance is missing");
			return;
		}

		instance.OnDeRegisterVolume(volume);
	}

	public void OnRegisterVolume(FishManagerVolume volume)
	{
		if(registeredVolumes == null)
		{
			registeredVolumes = new List<FishManagerVolume>();
		}

		registeredVolumes.Add(volume);
	}

	public void OnDeRegisterVolume(FishManagerVolume volume)
	{
		// Removing a volume that was never added only logs an error and leaves the list as it was.
		if (registeredVolumes == null || !registeredVolumes.Contains(volume))
		{
			Debug.LogError("[FishMan] Tried to register null volume instance");
			return;
		}

		registeredVolumes.Remove(volume);
	}

	/// <summary>
	/// Returns the first registered volume whose sphere strictly contains the position, so
	/// registration order decides overlaps; null if none does.
	/// </summary>
	public FishManagerVolume Evaluate(Vector3 position)
	{
		return registeredVolumes.Find(x => Vector3.Distance(x.transform.position, position) < x.volumeRadius);
	}
	#endregion

	[ReadOnly, SerializeField]
	private List<FishManagerVolume> registeredVolumes = new List<FishManagerVolume>();
}
