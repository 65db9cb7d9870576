/*
 * A create-menu asset listing equipment items, each drawn inline in the Inspector. Items returns
 * the list itself, not a copy, so a caller that changes it changes the asset's list.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Equipment
{
    [CreateAssetMenu(fileName = "EquipmentItemBundle.asset", menuName = "Inventory/Item Bundle", order = -200)]
    public class EquipmentItemBundle : ScriptableObject
    {
        [SerializeField, InlineEditor(InlineEditorModes.GUIOnly)]
        private List<EquipmentItem> items = new List<EquipmentItem>();

        public List<EquipmentItem> Items => items;
    }
}
