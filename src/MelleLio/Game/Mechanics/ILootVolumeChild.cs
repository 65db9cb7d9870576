/*
 * A contract with two calls: one receives an EquipmentItemRuntime during loot spawning, and the
 * other returns the implementer's GameObject.
 */
using MelleLio.Game.Survivor.Equipment;
using UnityEngine;

namespace MelleLio.Game.Mechanics
{
    public interface ILootVolumeChild
    {
        void OnLootSpawning(EquipmentItemRuntime itemsToAdd);
        GameObject GetObjectInstance();
    }
}
