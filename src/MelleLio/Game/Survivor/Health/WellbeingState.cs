/*
 * Asset for one wellbeing band between RangeMin and RangeMax, with a localized title key, a
 * description, a list of StatModifier assets and a list of actions for activation.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Health {
	[Serializable]
	[CreateAssetMenu(fileName = "WellbeingState.asset", menuName = "Character/Health/Wellbeing System/Wellbeing State", order = 21)]
	public class WellbeingState : ScriptableObject {
		
		public string Id => id;

		[SerializeField, Required] private string id;
		[SerializeField, Required] private string title;
		public string TitleStringLocaleId => title;
		[SerializeField] private string description;
		public string Description => description;

		/// <summary>
		/// MinValue and MaxValue keep rangeMax at or above rangeMin only in the inspector. Nothing
		/// here enforces that order at runtime.
		/// </summary>
		[SerializeField, MinValue("rangeMin")] private float rangeMax = 1f;
		[SerializeField, MaxValue("rangeMax")] private float rangeMin;		
		public float RangeMin => rangeMin;
		public float RangeMax => rangeMax;

		/// <summary>
		/// Despite its name, this is a list of individual StatModifier assets, not a
		/// StatModifierBundle.
		/// </summary>
		[SerializeField, InlineEditor(InlineEditorModes.FullEditor), ListDrawerSettings(HideAddButton = true, CustomRemoveElementFunction = "RemoveStatModifierBundle"), HorizontalGroup("statModifiersGroup")] 
		private List<StatModifier> statModifierBundle;
		public List<StatModifier> StatModifierBundle => statModifierBundle;
		
		[SerializeField, InlineEditor(InlineEditorModes.FullEditor)] private List<Action> actionsOnActivate;
		public List<Action> ActionsOnActivate => actionsOnActivate;
	}
}
