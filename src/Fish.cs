/*
 * Holds one kind of catchable fish for a fish volume: the item it yields, how many are left, and
 * the part of the 0 to 1 roll that picks it.
 */
using Sirenix.OdinInspector;
using MelleLio.Game.Survivor.Equipment;
using UnityEngine;

[System.Serializable]
public class Fish
{
    #region Variables
    [SerializeField]
    private EquipmentItem reference;
    public EquipmentItem Reference { get { return reference; } }

    /// <summary>
    /// Remaining stock; FishHole lowers it by one for each catch and skips fish whose count has
    /// reached zero.
    /// </summary>
    [SerializeField]
    private int count;
    public int Count { get { return count; } set { count = value; } }

    /// <summary>
    /// Inclusive range of a uniform roll in [0,1]; a catch picks the first fish whose x to y span
    /// holds the roll, for example 0.5 falls in (0.3, 1).
    /// </summary>
    [SerializeField, MinMaxSlider(0, 1, true)]
    private Vector2 chance;
    public Vector2 Chance {  get { return chance; } set { chance = value; } }
    #endregion
}
