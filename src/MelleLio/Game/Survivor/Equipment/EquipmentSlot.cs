/*
 * Binds a slot id to a scene container of slot objects and holds the runtime item equipped there.
 * Equip and Unequip store or clear the item and forward the change to the container when one is
 * assigned. SetActive re-sends the current item before changing visibility, so the container shows
 * the object that matches what is equipped.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace MelleLio.Game.Survivor.Equipment
{
	[Serializable]
	public class EquipmentSlot
	{
		public enum SlotType
		{
			Handheld,
			Cloth
		}

		[SerializeField]
		[Required]
		private string id;

		[SerializeField]
		[Required]
		private EquipmentSlotObjectContainer objectContainer;

		// Properties

		public string Id
		{
			get { return id; }
		}

		public EquipmentSlotObjectContainer ObjectContainer
		{
			get { return objectContainer; }
		}

		public bool Available { get; set; } = true;
		public EquipmentItemRuntime ItemInstance { get; private set; }

		// Methods

		public void Equip(EquipmentItemRuntime itemInstance)
		{
			// A null item is logged and ignored, and the previous item stays equipped.
			if (itemInstance == null)
			{
				Debug.LogError("Trying to equip null item");
				return;
			}

			ItemInstance = itemInstance;

			if (ObjectContainer)
			{
				ObjectContainer.OnEquip(ItemInstance);
			}
		}

		public void Unequip()
		{
			ItemInstance = null;

			if (ObjectContainer)
			{
				ObjectContainer.OnUnequip();
			}
		}

		public void Refresh()
		{
			if (ObjectContainer)
			{
				ObjectContainer.RefreshSelf();
			}
		}

		public void SetActive(bool value)
		{
			if (ObjectContainer)
			{
				if (ItemInstance != null)
				{
					ObjectContainer.OnEquip(ItemInstance);
				}
				else
				{
					ObjectContainer.OnUnequip();
				}

				ObjectContainer.SetActive(value);
			}
		}
	}
}
