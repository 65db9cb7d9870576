/*
 * Serializable data for one trap outcome: which baits it accepts, whether the trap is destroyed,
 * the prefabs and visual offset used otherwise, and a chance range.
 */
using System;
using System.Collections.Generic;
using MelleLio.Engine.Localization;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using UnityEngine;

[System.Serializable]
public class TrapChance
{
    public List<EquipmentItem> allowedBaits;
    public bool willDestroy;
    [Required]
    [SerializeField, HideIf("willDestroy", true)]
    public GameObject trappedAnimalPrefab;
    [Required]
    [SerializeField, HideIf("willDestroy", true)]
    public GameObject trappedAnimalPrefabVisual;
    [SerializeField, Indent, HideIf("willDestroy", true)]
    public Vector3 visualOffset;
    [SerializeField, MinMaxSlider(0f, 1f)]
    public Vector2 trappedAnimalChance;
}
