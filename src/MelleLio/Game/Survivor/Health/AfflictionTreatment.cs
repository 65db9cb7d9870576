/*
 * Serializable data describing how an affliction is treated: an id, a localized description key, a
 * kind, and settings for each kind. The inspector shows the kind-specific settings only for the
 * selected kind: an icon for toggled, a required item stack for simple, and a time category with
 * an hour count for timed. PercentToTreat applies to every kind and is kept between 0 and 1 in the
 * inspector.
 */
using System;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Health {
	[Serializable]
	[CreateAssetMenu(fileName = "Affliction Treatment.asset", menuName = "MelleLio/Character/Affliction Treatment", order = 401)]
	public class AfflictionTreatment {

		// ========================
		// = Medication core data =

		[Title("Treatment Core")]
		[SerializeField] private string treatmentId;

		/// <summary>
		/// Unlike most values here, the id has a public setter, so code can assign it after the
		/// data is loaded.
		/// </summary>
		public string TreatmentId {
			get => treatmentId;
			set => treatmentId = value;
		}

		[SerializeField] private string uiDescriptionStringLocaleId;


		[SerializeField] private TreatmentType treatmentKind;
		public TreatmentType TreatmentKind => treatmentKind;


		//This medication UI identity
		public string UiDescriptionStringLocaleId => uiDescriptionStringLocaleId;


		// = Toggled Treatment Stuff ===============
		[Space]
		[Title("Toggled Treatment")]
		[SerializeField, ShowIf("treatmentKind", TreatmentType.toggled)] private Sprite uiDescriptionIcon;
		public Sprite UiDescriptionIcon => uiDescriptionIcon;



		// = Simple Treatment Stuff ===============
		[Title("Simple Treatment")]
		[SerializeField, ShowIf("treatmentKind", TreatmentType.simple), HideLabel]
		private EquipmentItemStack treatmentSimpleItemNeeded;

		public EquipmentItemStack TreatmentSimpleItemNeeded => treatmentSimpleItemNeeded;

		// = Timed Treatment Stuff ===============
		[Title("Timed Treatment")]
		[SerializeField, ShowIf("treatmentKind", TreatmentType.timed)] private TreatmentTimeType treatmentTimedType;
		/// <summary>
		/// MinValue(1) is enforced only by the inspector, so values set through serialized data are
		/// not clamped here.
		/// </summary>
		[SerializeField, ShowIf("treatmentKind", TreatmentType.timed), MinValue(1)] private int treatmentTimedHoursNeeded;
		public int TreatmentTimedHoursNeeded => treatmentTimedHoursNeeded;
		public TreatmentTimeType TreatmentTimedType => treatmentTimedType;

		/// <summary>
		/// Defaults to 1, the top of the 0 to 1 range. The public setter does not clamp, so code
		/// can store values outside that range.
		/// </summary>
		[SerializeField, Range( 0, 1f )] private float percentToTreat = 1f;
		public float PercentToTreat { get => percentToTreat; set => percentToTreat = value; }

		/// <summary>
		/// itemSimple is an alias with the same value as simple. Data saved under either name reads
		/// back identically, and the ShowIf checks for simple also match it.
		/// </summary>
		public enum TreatmentType {
			simple,
			timed,
			toggled,
			itemSimple = simple
		}

		/// <summary>
		/// Twelve values: four hour sources (global, resting, outside, inside), each in an
		/// all-hours, a day-only and a night-only variant.
		/// </summary>
		public enum TreatmentTimeType {
			globalHours,
			globalHoursDay,
			globalHoursNight,
			restingHours,
			restingHoursDay,
			restingHoursNight,
			outsideHours,
			outsideHoursDay,
			outsideHoursNight,
			insideHours,
			insideHoursDay,
			insideHoursNight,
		}
		
	}
}
