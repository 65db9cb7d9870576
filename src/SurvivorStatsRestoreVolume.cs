/*
 * While active, applies a configured health action to a survivor (a CharacterController collider
 * with SurvivorHealth) inside the trigger on a seconds interval. Entering starts a coroutine that
 * ticks once per second, and exiting stops it. IsActive also shows or hides the volume by scaling
 * its transform.
 */
using System.Collections;
using System.Collections.Generic;
using MelleLio.Game.Survivor.Health;
using UnityEngine;

public class SurvivorStatsRestoreVolume : MonoBehaviour
{
	[SerializeField]
	int secondsInterval = 0;
	[SerializeField]
	Action healthAction;
	bool isActive = false;

	SurvivorHealth HealthInstance { get; set; }
	int SecondsPassed { get; set; }
	Coroutine DamageRoutine { get; set; }

	public bool IsActive
	{
		get
		{
			return isActive;
		}
		set
		{
			isActive = value;
			// A zero scale shrinks the volume and its trigger along with it.
			transform.localScale = (isActive) ? Vector3.one : Vector3.zero;
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		if (!IsActive)
		{
			return;
		}
		SurvivorHealth healthInstance = other.GetComponent<SurvivorHealth>();
		if (healthInstance != null && other is CharacterController)
		{
			HealthInstance = healthInstance;
			// Re-entry restarts the count and the coroutine, so the action fires again on the
			// first tick.
			SecondsPassed = 0;
			if (DamageRoutine != null)
			{
				StopCoroutine(DamageRoutine);
				DamageRoutine = null;
			}
			DamageRoutine = StartCoroutine(DamageRoutineTask());
		}
	}
	public void OnTriggerExit(Collider other)
	{
		// Only the tracked survivor's exit stops the routine.
		if (other.GetComponent<SurvivorHealth>() == HealthInstance)
		{
			HealthInstance = null;
			if (DamageRoutine != null)
			{
				StopCoroutine(DamageRoutine);
				DamageRoutine = null;
			}
		}
	}

	IEnumerator DamageRoutineTask()
	{
		while (HealthInstance != null)
		{
			yield return new WaitForSeconds(1);
			// With secondsInterval 3, the action fires at SecondsPassed 0, 3, 6…, that is after 1,
			// 4 and 7 seconds inside.
			if (IsActive && SecondsPassed % secondsInterval == 0)
			{
				HealthInstance.TriggerHealthAction(healthAction);
			}
			SecondsPassed += 1;
		}
		DamageRoutine = null;
	}
}
