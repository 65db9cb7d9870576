/*
 * Holds optional replacement decay rates for one equipment item, each in 0 to 1 and shown in the
 * inspector only while its override flag is on.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace MelleLio.Game.Survivor.Equipment
{
	[Serializable]
	public class EquipmentItemDecayOverride
	{
		[Required]
		public EquipmentItem equipmentItem;

		public bool overrideDecayActive;

		[ShowIf("overrideDecayActive", true)]
		[Range(0, 1)]
		[Indent]
		public float decayActive;

		public bool overrideDecayPassive;

		[ShowIf("overrideDecayPassive", true)]
		[Range(0, 1)]
		[Indent]
		public float decayPassive;
	}
}
