/*
 * Serializable data holders for a new game's starting equipment and spawn location. Items carry a
 * starting condition and an optional equip flag, and are grouped into sets.
 */
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Engine
{
    [Serializable]
    public class NewGameEquipmentItem
    {
        [HideLabel]
        public EquipmentItemStack reference;

        [ShowIf("Equipable", true)]
        public bool equip;

        [Range(0f, 1f)]
        public float startingCondition = 1f;

        /// <summary>
        /// Decides whether the inspector shows the equip toggle. It returns true only when the
        /// stack holds an item that IsClass reports as equipable clothing, and false when the stack
        /// has no item.
        /// </summary>
        public bool Equipable()
        {
            if (reference.ItemReference != null)
            {
                return reference.ItemReference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Clothing);
            }
            return false;
        }
    }

    [Serializable]
    public class NewGameLocation
    {
        public Transform spawnPoint;

        public EquipmentItem spawnMapReference;
    }

    [Serializable]
    public class NewGameEquipmentSet
    {
        public List<NewGameEquipmentItem> equipment;
    }
}
