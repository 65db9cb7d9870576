/*
 * Draws each clothing slot of the inventory panel from the equipment slot whose Id matches the
 * descriptor's slotId. An equipped item sets the icon, condition bar, wear alert and details view,
 * and its shred, drop and destroy buttons are bound to that item; an empty slot shows its default
 * icon. Each action calls the matching module and then redraws the panel through OnPanelShow.
 */
using System;
using System.Collections.Generic;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using UnityEngine;
using UnityEngine.UI;

public class UIInventoryClothing : MonoBehaviour {
	/// <summary>
	/// Scene references for one slot; slotId selects the equipment slot it displays.
	/// </summary>
	[Serializable]
	public class UIClothingDescriptor {
		public string slotId;
		public Image slotImage;
		public Image progressorImage;
		public Doozy.Engine.UI.UIView alertView;
		public UIInventoryClothingDetails detailsView;

		[Space]
		public Sprite defaultIcon;
	}

	public List<UIClothingDescriptor> descriptors;
	public Color defaultIconColor;

	public void OnPanelShow() {
		for(int i = 0; i < descriptors.Count; i++) {
			EquipmentSlot slot = SurvivorEquipment.Instance.EquipmentSlots.Find(x => x.Id == descriptors[i].slotId);

			// Descriptors without a matching slot are left as they were.
			if(slot != null) {
				var itemInstance = slot.ItemInstance;
				// Names carry the index so each view is distinct, e.g. descriptor 2 gives
				// inventory_clothdescriptor_2.
				descriptors[i].alertView.ViewName = $"inventory_clothdescriptor_{i}";
				descriptors[i].detailsView.GetComponent<Doozy.Engine.UI.UIView>().ViewName = $"inventory_clothdescriptorextra_{i}";

				if(itemInstance != null) {
					descriptors[i].slotImage.sprite = itemInstance.Reference.UiDisplayIcon;
					descriptors[i].slotImage.color = Color.white;
					// The bar shows remaining condition: decay 0.25 gives fill 0.75.
					descriptors[i].progressorImage.fillAmount = 1f - itemInstance.ActualDecayLevel;
					
					// The alert shows from decay 0.8 upward, that is at 20 percent condition or
					// less.
					if(itemInstance.ActualDecayLevel >= 0.8f) {
						descriptors[i].alertView.Show(false);
					} else {
						descriptors[i].alertView.Hide(false);
					}
					descriptors[i].detailsView.GetComponentInParent<UnityEngine.EventSystems.EventTrigger>().enabled = true;

					descriptors[i].detailsView.Setup(itemInstance);

					// Old listeners are removed because the panel is redrawn after every action.
					// The lambdas capture this iteration's itemInstance, so each slot's buttons
					// act on their own item.
					descriptors[i].detailsView.buttonShred.onClick.RemoveAllListeners();
					descriptors[i].detailsView.buttonShred.onClick.AddListener(() => Shred(itemInstance));

					descriptors[i].detailsView.buttonDrop.onClick.RemoveAllListeners();
					descriptors[i].detailsView.buttonDrop.onClick.AddListener(() => Drop(itemInstance));

					descriptors[i].detailsView.buttonDestroy.onClick.RemoveAllListeners();
					descriptors[i].detailsView.buttonDestroy.onClick.AddListener(() => Destroy(itemInstance));
				} else {
					descriptors[i].slotImage.sprite = descriptors[i].defaultIcon;
					descriptors[i].slotImage.color = defaultIconColor;
					descriptors[i].progressorImage.fillAmount = 0f;
					descriptors[i].detailsView.GetComponent<Doozy.Engine.UI.UIView>().Hide(false);
					descriptors[i].alertView.Hide(false);
					descriptors[i].detailsView.buttonShred.onClick.RemoveAllListeners();
					descriptors[i].detailsView.GetComponentInParent<UnityEngine.EventSystems.EventTrigger>().enabled = false;
				}
			}
		}
	}

	public void Shred(EquipmentItemRuntime itemInstance) {
		SurvivorCore.InstanceCraftModule.Salvage(itemInstance);
		OnPanelShow();
	}

	public void Destroy(EquipmentItemRuntime itemInstance) {
		SurvivorCore.InstanceEquipmentModule.RemoveItem(itemInstance);
		OnPanelShow();
	}
	
	public void Drop(EquipmentItemRuntime itemInstance) {
		SurvivorCore.InstanceEquipmentModule.DropItem(itemInstance);
		OnPanelShow();
	}
}
