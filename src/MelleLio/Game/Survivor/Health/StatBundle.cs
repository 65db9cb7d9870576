/*
 * Asset grouping Stat assets in one list, each editable inline in the inspector. Its default file
 * name matches the one Stat uses, so new assets from either menu start with the same name.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Health {
	
	[Serializable]
	[CreateAssetMenu(fileName = "HealthStat.asset", menuName = "Character/Health/Stats System/Stat Bundle", order = 2)]
	public class StatBundle : ScriptableObject {
		[SerializeField]
		[InlineEditor(InlineEditorModes.FullEditor)]
		private List<Stat> contents = new List<Stat>();

		public List<Stat> Contents => contents;

	}

}
