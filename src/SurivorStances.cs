/*
 * Drives survivor stance animations and particle effects from health data. SurvivorStancesState
 * entries map a stat's current state to an animation id and severity. EnableStances fires a
 * trigger and then picks the most severe matching entry, at random among ties, for the animator
 * floats. SurvivorStancesVFX entries play or stop particle systems by a stat threshold, an enabled
 * affliction, or a custom 0–1 value set through VfxSetCustomValue. DisableStances fires the
 * default trigger and stops and deactivates every effect.
 */
using System.Collections.Generic;
using System.Linq;
using MelleLio.Game.Survivor.Health;
using Sirenix.OdinInspector;
using UnityEngine;

[System.Serializable]
public class SurvivorStancesState
{
	/// <summary>
	/// RefreshStances matches only Stat entries.
	/// </summary>
	public enum TargetType
	{
		Stat,
		Wellbeing
	}

	[SerializeField]
	public TargetType stateTargetType;
	[SerializeField, ShowIf("stateTargetType", TargetType.Stat)]
	public Stat targetStat;
	[SerializeField, ShowIf("stateTargetType", TargetType.Stat), Indent]
	public StatState targetStatState;
	[SerializeField]
	public int animationId;
	/// <summary>
	/// Higher severity wins when several entries match at once.
	/// </summary>
	[SerializeField]
	public int animationSeverity;
}
[System.Serializable]
public class SurvivorStancesVFX
{
	[SerializeField]
	private TargetType vfxTargetType;
	[SerializeField]
	private string vfxId;
	[SerializeField, ShowIf("vfxTargetType", TargetType.Stat)]
	private Stat vfxTargetStat;
	[SerializeField, ShowIf("vfxTargetType", TargetType.Stat), Indent]
	private float vfxTargetStatTreshold;
	[SerializeField, ShowIf("vfxTargetType", TargetType.Affliction)]
	private Affliction vfxTargetAffliction;
	[SerializeField]
	private ParticleSystem vfxResult;

	public enum TargetType
	{
		Stat,
		Affliction,
		Custom
	}

	public TargetType VfxTargetType
	{
		get
		{
			return vfxTargetType;
		}
	}
	public string VfxId
	{
		get
		{
			return vfxId;
		}
	}
	public Stat VfxTargetStat
	{
		get
		{
			return vfxTargetStat;
		}
	}
	public float VfxTargetStatTreshold
	{
		get
		{
			return vfxTargetStatTreshold;
		}
	}
	public Affliction VfxTargetAffliction
	{
		get
		{
			return vfxTargetAffliction;
		}
	}
	/// <summary>
	/// Set through VfxSetCustomValue, which clamps it to 0–1, and used as the emission rate scale
	/// for Custom entries.
	/// </summary>
	public float VfxTargetCustom { get; set; }
	public ParticleSystem VfxResult
	{
		get
		{
			return vfxResult;
		}
	}
}
public class SurvivorStances : MonoBehaviour
{
	[SerializeField]
	private Animator survivorStancesStatesAnimator;
	[SerializeField, Indent]
	private string survivorAnimatorStanceTrigger;
	[SerializeField, Indent]
	private string survivorAnimatorDefaultTrigger;
	[SerializeField]
	private List<SurvivorStancesState> survivorStancesStates;
	[SerializeField]
	private List<SurvivorStancesVFX> survivorStancesVFXes;

	public Animator SurvivorStancesStatesAnimator
	{
		get
		{
			return survivorStancesStatesAnimator;
		}
	}
	public List<SurvivorStancesState> SurvivorStancesStates
	{
		get
		{
			return survivorStancesStates;
		}
	}
	public List<SurvivorStancesVFX> SurvivorStancesVFXes
	{
		get
		{
			return survivorStancesVFXes;
		}
	}

	public SurvivorHealth SurvivorHealthInstance { get; set; }

	/// <summary>
	/// An assigned health instance is kept; otherwise the nearest SurvivorHealth up the hierarchy
	/// is used.
	/// </summary>
	private void OnEnable()
	{
		if (SurvivorHealthInstance == null)
		{
			SurvivorHealthInstance = GetComponentInParent<SurvivorHealth>();
		}

	}
	/// <summary>
	/// Finds the first entry with this id; an unknown id logs an error and changes nothing, and 1.4
	/// is stored as 1.
	/// </summary>
	public void VfxSetCustomValue(string vfxId, float value)
	{
		var vfx = SurvivorStancesVFXes.Find(x => x.VfxId == vfxId);
		if (vfx == null)
		{
			Debug.LogError("Invalid VFX Id - " + vfxId);
			return;
		}
		vfx.VfxTargetCustom = Mathf.Clamp01(value);
	}

	public void EnableStances()
	{
		SurvivorStancesStatesAnimator.SetTrigger(survivorAnimatorStanceTrigger);
		RefreshVisuals();
	}
	public void DisableStances()
	{
		SurvivorStancesStatesAnimator.SetTrigger(survivorAnimatorDefaultTrigger);
		// A multiplier of 0 stops every effect and deactivates its object.
		RefreshVFX(0);
	}

	private void RefreshVisuals()
	{
		// Zeroed first so that, when no entry matches, the animator keeps 0 for both floats.
		SurvivorStancesStatesAnimator.SetFloat("Stancing_Type", 0);
		SurvivorStancesStatesAnimator.SetFloat("Stancing_Severity", 0);
		RefreshStances();
		RefreshVFX();
	}
	private void RefreshStances()
	{
		List<SurvivorStancesState> availableState = new List<SurvivorStancesState>();
		foreach (var state in SurvivorStancesStates)
		{
			if (state.stateTargetType == SurvivorStancesState.TargetType.Stat)
			{
				// Stats are matched by data reference, and a stat missing from the runtime list is
				// skipped.
				var stat = SurvivorHealthInstance.RuntimeStats.Find(x => x.Data == state.targetStat);
				if (stat != null)
				{
					if (stat.CurrentState.Data == state.targetStatState)
					{
						availableState.Add(state);
					}
				}
			}
		}

		if (availableState.Count == 0)
		{
			return;
		}

		// After the descending sort, the loop finds the first index below the top severity, and
		// Random.Range(0, i) excludes i, so only top-severity entries are picked; severities 3, 3,
		// 1 give i = 2 and index 0 or 1.
		availableState = availableState.OrderByDescending(x => x.animationSeverity).ToList();
		for (int i = 0; i < availableState.Count; i++)
		{
			if (availableState[i].animationSeverity < availableState[0].animationSeverity)
			{
				int randomIndex = Random.Range(0, i);
				SurvivorStancesStatesAnimator.SetFloat("Stancing_Type", availableState[randomIndex].animationId);
				SurvivorStancesStatesAnimator.SetFloat("Stancing_Severity", availableState[randomIndex].animationSeverity);
				return;
			}
		}

		// Reached when every match shares one severity; OrderByDescending is stable, so the first
		// listed entry is used.
		SurvivorStancesStatesAnimator.SetFloat("Stancing_Type", availableState[0].animationId);
		SurvivorStancesStatesAnimator.SetFloat("Stancing_Severity", availableState[0].animationSeverity);
	}
	private void RefreshVFX(float emissionMultiplier = 1)
	{
		foreach (var vfx in SurvivorStancesVFXes)
		{
			// The emission module is a handle onto the particle system, so setting its properties
			// below changes the live system.
			var emission = vfx.VfxResult.emission;
			switch (vfx.VfxTargetType)
			{
				case SurvivorStancesVFX.TargetType.Stat:
					// Plays while the stat's value is below the threshold and stops emitting
					// otherwise.
					if (emissionMultiplier > 0f && SurvivorHealthInstance.StatGetValue(vfx.VfxTargetStat.Id) < vfx.VfxTargetStatTreshold)
					{
						vfx.VfxResult.Play();
					}
					else vfx.VfxResult.Stop(true, ParticleSystemStopBehavior.StopEmitting);
					break;
				case SurvivorStancesVFX.TargetType.Affliction:
					if (emissionMultiplier > 0f && SurvivorHealthInstance.EnabledAfflictions().Any(x => x.Data == vfx.VfxTargetAffliction))
					{
						vfx.VfxResult.Play();
					}
					else vfx.VfxResult.Stop(true, ParticleSystemStopBehavior.StopEmitting);
					break;
				case SurvivorStancesVFX.TargetType.Custom:
					// Both emission rates scale by custom value times multiplier, so 0.5 with
					// multiplier 1 halves them.
					emission.rateOverTimeMultiplier = vfx.VfxTargetCustom * emissionMultiplier;
					emission.rateOverDistanceMultiplier = vfx.VfxTargetCustom * emissionMultiplier;
					if (emissionMultiplier > 0f)
					{
						vfx.VfxResult.Play();
					}
					else vfx.VfxResult.Stop();
					break;
				default:
					break;
			}
			// The effect's object is active only while the multiplier is positive.
			vfx.VfxResult.gameObject.SetActive(emissionMultiplier > 0f);
		}
	}
}
