/*
 * Each row is found by its itemIdx, and its itemID is resolved in two steps: the database gives
 * the EquipmentItem with that Id, then Equipment.FindItem gives the survivor's runtime instance of
 * it, or null when none is held. Select enables Equip only when the held item can go in
 * equipmentSlotId.
 */
using System.Collections.Generic;
using MelleLio.Game.Survivor.Equipment;
using UnityEngine;

namespace MelleLio.Game.UI
{
    // A list of backpack items, one SelectorItemButton a row: the selected row shows its actions to drop or equip.
    public class LoadOutItemSelector : MonoBehaviour
    {
        [SerializeField] private List<SelectorItemButton> itemButtons = new List<SelectorItemButton>();
        [SerializeField] private string equipmentSlotId;

        /// <summary>
        /// Read from SurvivorEquipment.Instance on every use and never cached here.
        /// </summary>
        private SurvivorEquipment Equipment => SurvivorEquipment.Instance;

        public void Select(int itemIdx)
        {
            foreach (SelectorItemButton button in itemButtons)
            {
                // When no row matches itemIdx, every row hides its actions; rows that share an
                // itemIdx all show them.
                bool selected = button.itemIdx == itemIdx;
                button.dropButton.gameObject.SetActive(selected);
                button.dropAllButton.gameObject.SetActive(selected);
                button.equipButton.gameObject.SetActive(selected);
                button.descText.gameObject.SetActive(selected);

                if (selected)
                {
                    EquipmentItemRuntime item = FindItem(button);
                    // Equip stays disabled when the survivor holds none of the row's item.
                    button.equipButton.interactable = item != null && Equipment.CanEquip(item, equipmentSlotId);
                }
            }
        }

        public void OnDropClicked(int itemIdx)
        {
            // An unknown itemIdx gives a null row, which FindItem and RefreshCount both turn into
            // doing nothing.
            SelectorItemButton button = itemButtons.Find(x => x.itemIdx == itemIdx);
            EquipmentItemRuntime item = FindItem(button);
            if (item != null)
            {
                Equipment.DropItem(item);
            }
            // Runs even when nothing was dropped.
            RefreshCount(button);
        }

        public void OnDropAllClicked(int itemIdx)
        {
            SelectorItemButton button = itemButtons.Find(x => x.itemIdx == itemIdx);
            EquipmentItemRuntime item = FindItem(button);
            // Looks the item up again after each drop and stops when none is held or CanDropItem
            // refuses. For example, if each drop removes one of three held items, the loop runs
            // three times.
            while (item != null && Equipment.CanDropItem(item))
            {
                Equipment.DropItem(item);
                item = FindItem(button);
            }
            RefreshCount(button);
        }

        public void OnEquipClicked(int itemIdx)
        {
            // Equipping rewrites neither the count nor the row's buttons.
            EquipmentItemRuntime item = FindItem(itemButtons.Find(x => x.itemIdx == itemIdx));
            if (item != null)
            {
                Equipment.Equip(item, equipmentSlotId);
            }
        }

        private EquipmentItem FindReference(SelectorItemButton button)
        {
            // Gives the first database item whose Id equals the row's itemID, or null for a null
            // row or an unknown id.
            return button == null ? null : Equipment.ItemDatabase.Items.Find(x => x.Id == button.itemID);
        }

        private EquipmentItemRuntime FindItem(SelectorItemButton button)
        {
            EquipmentItem reference = FindReference(button);
            return reference == null ? null : Equipment.FindItem(reference);
        }

        private void RefreshCount(SelectorItemButton button)
        {
            EquipmentItem reference = FindReference(button);
            if (reference != null)
            {
                button.countText.text = Equipment.CountItem(reference).ToString();
            }
        }
    }
}
