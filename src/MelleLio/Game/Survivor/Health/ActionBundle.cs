/*
 * Asset holding a list of Action assets, each edited inline in the inspector. The inspector hides
 * the add button and removes entries through a method named RemoveAction.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;


namespace MelleLio.Game.Survivor.Health {
	
	[Serializable]
	[CreateAssetMenu(fileName = "ActionBundle.asset", menuName = "Character/Health/Action System/Action Bundle", order = 32)]
	public class ActionBundle : ScriptableObject {
	
		[SerializeField]
		[GUIColor(0,1,0,1)] 
		[InlineEditor(InlineEditorModes.FullEditor)]
		[OnInspectorGUI("OnHud", true)]
		[ListDrawerSettings(HideAddButton = true, CustomRemoveElementFunction = "RemoveAction")] 
		private List<Action> contents = new List<Action>();

		public List<Action> Contents => contents;

	}

}
