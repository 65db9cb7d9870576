/*
 * Asset for one state a Stat can be in, covering a value range from RangeMin to RangeMax, which
 * defaults to 0 to 1. It holds a StatModifierBundle and lists of Actions for activation, hourly
 * update and deactivation. It can also hold a second activation list with a delay in minutes,
 * which the inspector shows only when useDelayedActions is set.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Health {
	[Serializable]
	[CreateAssetMenu(fileName = "StatState.asset", menuName = "Character/Health/Stat System/Stat State", order = 21)]
	public class StatState : ScriptableObject {
		public string Id => id;

		[Title("State Description")]
		[OnInspectorGUI("OnInspectorId", true), Required()] [SerializeField] private string id;

		[Title("State Values")]
		[SerializeField] private float rangeMin;
		public float RangeMin => rangeMin;

		/// <summary>
		/// Combined with rangeMin's default of 0, a new state covers 0 to 1.
		/// </summary>
		[SerializeField] private float rangeMax = 1f;
		public float RangeMax => rangeMax;

		// ============================= ACTIONS AND STUFF ======================================

		[Title("Actions and modifiers")]
		[SerializeField, InlineEditor(InlineEditorModes.FullEditor), OnInspectorGUI("InspectorRemoveInvalids", true)]
		private StatModifierBundle statModifierBundle;
		public StatModifierBundle StatModifierBundle => statModifierBundle;


		[SerializeField, InlineEditor(InlineEditorModes.FullEditor)] private List<Action> actionsOnActivate;
		public List<Action> ActionsOnActivate => actionsOnActivate;

		/// <summary>
		/// The property is named ActionsOnUpdate, but the serialized field is actionsOnUpdateHour.
		/// Renaming the field would drop saved lists. This is the only action list with a public
		/// setter.
		/// </summary>
		[SerializeField, InlineEditor(InlineEditorModes.FullEditor)] private List<Action> actionsOnUpdateHour;
		public List<Action> ActionsOnUpdate { get => actionsOnUpdateHour;  set => actionsOnUpdateHour = value; }

		[SerializeField, InlineEditor(InlineEditorModes.FullEditor)] private List<Action> actionsOnDeactivate;
		public List<Action> ActionsOnDeactivate => actionsOnDeactivate;



		[SerializeField] private bool useDelayedActions;
		public bool UseDelayedActions => useDelayedActions;

		/// <summary>
		/// The inspector checks this list with ValidateDelayed and shows any failure as an error.
		/// </summary>
		[SerializeField, InlineEditor(InlineEditorModes.FullEditor), ShowIf("useDelayedActions"), ValidateInput("ValidateDelayed", defaultMessageType: InfoMessageType.Error)]
		private List<Action> actionsOnActivateDelayed;		
		public List<Action> ActionsOnActivateDelayed => actionsOnActivateDelayed;

		/// <summary>
		/// MinValue(1) is enforced only in the inspector, and the default is 15 minutes.
		/// </summary>
		[SerializeField, ShowIf("useDelayedActions"), MinValue(1), SuffixLabel("Minutes")] 
		private int actionOnActivateDelayedTime = 15;
		public int ActionOnActivateDelayedTime => actionOnActivateDelayedTime;
	}

}
