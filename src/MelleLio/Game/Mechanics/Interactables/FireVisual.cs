/*
 * Serializable pairing of an equipment item with the scene object that renders it.
 */
using MelleLio.Game.Survivor.Equipment;
using System;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Interactables
{
    [Serializable]
    public class FireVisual
    {
        public EquipmentItem targetItem;
        public GameObject targetRenderer;
    }

}
