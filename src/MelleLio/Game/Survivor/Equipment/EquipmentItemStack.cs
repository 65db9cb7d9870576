/*
 * Serializable pair of an EquipmentItem asset and a count. The inspector keeps the count at 1 or
 * more, but the property setter and the two-argument constructor do not enforce that minimum.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace MelleLio.Game.Survivor.Equipment
{
	[Serializable]
	public class EquipmentItemStack
	{
		[SerializeField]
		[Required]
		[GUIColor(0, 1, 0)]
		private EquipmentItem itemReference;

		[SerializeField]
		[MinValue(1)]
		[GUIColor(0, 1, 0)]
		private int count = 1;

		// Properties

		public EquipmentItem ItemReference
		{
			get { return itemReference; }
			set { itemReference = value; }
		}

		public int Count
		{
			get { return count; }
			set { count = value; }
		}

		public EquipmentItemStack()
		{
		}

		public EquipmentItemStack(EquipmentItem item, int count)
		{
			itemReference = item;
			this.count = count;
		}
	}
}
