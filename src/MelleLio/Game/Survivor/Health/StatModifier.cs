/*
 * Asset describing additive adjustments to one target Stat: offsets for min cap, max cap, gain,
 * gain multiplier and loss multiplier. ApplyTo pushes all five into a SurvivorHealth under the
 * target stat's id. Reset zeroes them, and SetupFrom copies the target and behaviour from another
 * modifier, optionally with its values. The inspector shows addGain and the update type only for
 * Active modifiers, but both stay serialized, and ApplyTo sends addGain whatever the behaviour.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Health
{

	[Serializable]
	[HideMonoScript]
	[CreateAssetMenu(fileName = "StatModifier.asset", menuName = "Character/Health/Stat System/Stat Modifier", order = 22)] 
	public class StatModifier : ScriptableObject
	{
		[SerializeField, Required]
		private Stat targetStatReference;
		[SerializeField] 
		public modifierBehaviourType behaviourType;
		[SerializeField, ShowIf("behaviourType", modifierBehaviourType.Active), InfoBox("If the modifier is ACTIVE, all the stats below will apply at each update interval!!!", InfoMessageType.Warning)]
		private modifierUpdateType updateType;
		
		// ========================
		// = Stat Modifiers stuff =

		[Title("Stat Modifiers Settings")][SerializeField] private float addMinCap;
		[SerializeField] private float addMaxCap;
		[SerializeField] private float addGainMultiplier;
		[SerializeField] private float addLossMultiplier;
		[SerializeField, Space, ShowIf("behaviourType", modifierBehaviourType.Active)] private float addGain;
		public modifierUpdateType UpdateType { get => updateType; set => updateType = value; }

		public enum modifierBehaviourType
		{
			Active,
			Passive,
			/// <summary>
			/// ActiveDefault is an alias that shares its value with Active.
			/// </summary>
			ActiveDefault = Active
		}

		public enum modifierUpdateType
		{
			onMinute,
			onHour,
			onDay
		}

		public Stat TargetStatReference { get => targetStatReference; set => targetStatReference = value; }
		/// <summary>
		/// A plain auto-property, not serialized, and separate from TargetStatReference.Id. It
		/// stays null until code sets it. StatModifierBundle finds modifiers by this value, so a
		/// modifier whose id was never set is not found there.
		/// </summary>
		public string TargetStatId { get; set; }
		/// <summary>
		/// The setters are internal, so only code in this assembly can change the offsets.
		/// </summary>
		public float AddMinCap { get => addMinCap; internal set => addMinCap = value; }
		public float AddMaxCap { get => addMaxCap; internal set => addMaxCap = value; }
		public float AddGain { get => addGain; internal set => addGain = value; }
		public float AddGainMultiplier { get => addGainMultiplier; internal set => addGainMultiplier = value; }
		public float AddLossMultiplier { get => addLossMultiplier; internal set => addLossMultiplier = value; }

		/// <summary>
		/// Applies modifier to passed statBehaviour instance.
		/// </summary>
		/// <param name="survivorHealthInstance">Stats behaviour.</param>
		public void ApplyTo(SurvivorHealth survivorHealthInstance)
		{
			// Without a target stat there is no id to apply under, so nothing is changed.
			if (TargetStatReference == null)
				return;
			// All five calls are made even for zero offsets. With AddMaxCap 10 and the rest 0, the
			// max cap gets +10 and the other four calls pass 0.
			survivorHealthInstance.StatAddMaxCapValue(TargetStatReference.Id, AddMaxCap);
			survivorHealthInstance.StatAddMinCapValue(TargetStatReference.Id, AddMinCap);
			survivorHealthInstance.StatAddGainValue(TargetStatReference.Id, AddGain);
			survivorHealthInstance.StatAddGainMultiplierValue(TargetStatReference.Id, AddGainMultiplier);
			survivorHealthInstance.StatAddLossMultiplierValue(TargetStatReference.Id, AddLossMultiplier);
		}

		/// <summary>
		/// Clears only the offsets. The target stat, behaviour and update type are kept.
		/// </summary>
		public void Reset() {
			AddMinCap = 0;
			AddMaxCap = 0;
			AddGain = 0;
			AddGainMultiplier = 0;
			AddLossMultiplier = 0;
		}

		/// <summary>
		/// source must be non-null because it is dereferenced at once. With cloneValues false, this
		/// modifier keeps its own offsets. Pairing the call with Reset gives a zeroed copy of the
		/// source's setup.
		/// </summary>
		public void SetupFrom( StatModifier source,bool cloneValues = false ) {
			TargetStatReference = source.TargetStatReference;
			behaviourType = source.behaviourType;
			UpdateType = source.UpdateType;		
			if (cloneValues) {
				AddMinCap = source.AddMinCap;
				AddMaxCap = source.AddMaxCap;
				AddGain = source.AddGain;
				AddGainMultiplier = source.AddGainMultiplier;
				AddLossMultiplier = source.AddLossMultiplier;
			}
		}
	}

}
