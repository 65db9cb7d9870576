/*
 * Chooses which of its slot objects is rendered for the equipped item. OnEquip picks the slot
 * object whose descriptor Id matches the item's asset Id. SetActive works out visibility, which is
 * false when alwaysHidden is set or when any listed override container currently holds an object.
 * RefreshObjects then hides every slot object and shows only the current one, if the container is
 * active and visible.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Game.Survivor.Equipment
{
	[HideMonoScript]
	public class EquipmentSlotObjectContainer : MonoBehaviour
	{
		[SerializeField]
		private bool active = true;

		[SerializeField]
		private bool visible;

		[SerializeField]
		private bool alwaysHidden;

		[Title("Slot Settings", null, TitleAlignments.Left, true, true)]
		[SerializeField]
		private EquipmentSlotObjectInstance currentSlotObject;

		[SerializeField]
		private List<EquipmentSlotObjectInstance> slotObjects;

		[Title("Visibility Settings", null, TitleAlignments.Left, true, true)]
		[SerializeField]
		private List<EquipmentSlotObjectContainer> visibilityOverrideInstances;

		public bool Active
		{
			get { return active; }
		}

		public bool Visible
		{
			get { return visible; }
		}

		public EquipmentSlotObjectInstance CurrentSlotObject
		{
			get { return currentSlotObject; }
		}

		public List<EquipmentSlotObjectInstance> SlotObjects
		{
			get { return slotObjects; }
		}

		public List<EquipmentSlotObjectContainer> VisibilityOverrideInstances
		{
			get { return visibilityOverrideInstances; }
		}

		// Metody

		void OnEnable()
		{
			RefreshObjects();
		}

		public void OnEquip(EquipmentItemRuntime itemInstance)
		{
			var matchingSlotObject = SlotObjects.Find(x => x != null && x.EquipmentItemDescriptor != null && x.EquipmentItemDescriptor.Id == itemInstance.ReferenceId);

			if (matchingSlotObject == null)
			{
				// With no matching slot object, the current object is left unchanged.
				Debug.Log("toEquip null - " + itemInstance);
				return;
			}

			currentSlotObject = matchingSlotObject;
			matchingSlotObject.Setup(itemInstance);
		}

		public void OnUnequip()
		{
			// Only drops the current object; renderers stay as they are until the next
			// RefreshObjects.
			currentSlotObject = null;
		}

		public void RefreshSelf()
		{
			if (Active)
			{
				// An inactive container is left alone, so a refresh never reactivates it.
				SetActive(Active);
			}
		}

		public void SetActive(bool active)
		{
			visible = active && !alwaysHidden;
			foreach (var overrideInstance in VisibilityOverrideInstances)
			{
				if (overrideInstance.currentSlotObject != null)
				{
					visible = false;
				}
			}

			this.active = active;
			RefreshObjects();
		}

		void RefreshObjects()
		{
			SlotObjects.ForEach(x => x.SetRenderState(false));

			if (Active && Visible && CurrentSlotObject != null)
			{
				CurrentSlotObject.SetRenderState(true);
			}
		}
	}
}
