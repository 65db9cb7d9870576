/*
 * Asset listing WellbeingAction entries, shown inline in green in the inspector. The add button is
 * hidden, and removal goes through a method named RemoveAction.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Health {
	
	[Serializable]
	[CreateAssetMenu(fileName = "WellbeingActionBundle.asset", menuName = "MelleLio/Character/Wellbeing Action Bundle", order = 501)]
	public class WellbeingActionBundle : ScriptableObject {
	
		[SerializeField]
		[GUIColor(0,1,0,1)] 
		[InlineEditor(InlineEditorModes.FullEditor)] 
		[ListDrawerSettings(HideAddButton = true, CustomRemoveElementFunction = "RemoveAction")] 
		private List<WellbeingAction> contents = new List<WellbeingAction>();

		/// <summary>
		/// Returns the serialized list itself, so changes made through it alter the asset's
		/// contents.
		/// </summary>
		public List<WellbeingAction> Contents => contents;

	}

}
