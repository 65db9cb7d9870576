/*
 * Places at most one loot item at this point, only when a load finds no earlier spawn record.
 * OnSpawn draws a rarity, gathers matching entries from both pools, rolls a spawn chance, and
 * hands a new runtime item to the clothing or pickable component. Saving writes an empty marker
 * container keyed by this transform's id, so later loads skip spawning.
 */
using System.Collections.Generic;
using UnityEngine;
using MelleLio.Game.Mechanics.Loot;
using MelleLio.Engine.Saves;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Difficulty;
using Sirenix.OdinInspector;

public class LootSpawnPoint : MonoBehaviour, ISaveable
{
    [SerializeField]
    private List<LootVolumeEquipmentItem> itemPool;

    [SerializeField]
    private List<LootVolumeEquipmentItem> clothingPool;

    [SerializeField]
    private bool spawnAlways = true;

    [SerializeField]
    private string chanceToSpawnDifficultyProp;

    [SerializeField]
    private Pickable pickableComponent;

    [SerializeField]
    private Clothing clothingComponent;

    // =============================

    public void OnSpawn()
    {
        // 1. Find rarity
        LootVolumeEquipmentItem.Rarity rarity = LootVolumeEquipmentItem.Rarity.Common;
        // With val drawn from 0 to 1, values up to 0.7 stay Common, values above 0.7 up to 0.9
        // become Rare, and values above 0.9 become VeryRare; for example, 0.85 gives Rare.
        float val = Random.Range(0f, 1f);
        if (0.7f < val && val <= 0.9f) rarity = LootVolumeEquipmentItem.Rarity.Rare;
        if (0.9f < val && val <= 1f) rarity = LootVolumeEquipmentItem.Rarity.VeryRare;

        // 2. Try to get the pool in such rarity
        List<LootVolumeEquipmentItem> itemsAndClothes = itemPool.FindAll(x => x.spawnRarity == rarity);
        itemsAndClothes.AddRange(clothingPool.FindAll(x => x.spawnRarity == rarity));

        // 3. If that's empty, get the common pool
        if(itemsAndClothes.Count == 0)
        {
            // Falls back to Common entries only when nothing of the drawn rarity exists; if there
            // are no Common entries either, nothing spawns.
            itemsAndClothes = itemPool.FindAll(x => x.spawnRarity == LootVolumeEquipmentItem.Rarity.Common);
            itemsAndClothes.AddRange(clothingPool.FindAll(x => x.spawnRarity == LootVolumeEquipmentItem.Rarity.Common));
        }

        // 3. Spawn an item based on the chances
        float chanceToSpawn = spawnAlways ? 1f : DifficultySystem.Instance.GetDifficultyProperty(chanceToSpawnDifficultyProp);
        // With spawnAlways off, the chance comes from the difficulty property named by
        // chanceToSpawnDifficultyProp, and a roll above it skips spawning.
        if (Random.Range(0f, 1f) > chanceToSpawn || itemsAndClothes.Count == 0)
            return;

        float chance2Spawn = Random.Range(0f, 1f);
        EquipmentItemRuntime spawnedItem = new EquipmentItemRuntime(itemsAndClothes[Random.Range(0, itemsAndClothes.Count)].Item);

        // Clothing goes to the clothing component only when one is assigned; otherwise every item
        // goes to the pickable.
        if (clothingComponent && spawnedItem.Reference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Clothing))
        {
            clothingComponent.InputRuntimeItem(spawnedItem);
        } else pickableComponent.InputRuntimeItem(spawnedItem);
    }

    // Save stuff

    void ISaveable.OnGameLoaded()
    {
        // Do not double spawn items
        if(SaveManager.Instance.ReadContainer("spw_" + TransformSaveUtils.GetIdOfTransform(transform)) == null)
        {
            OnSpawn();
        }
    }

    void ISaveable.OnGameSaving()
    {
        // Single mark
        SaveContainer cont = new SaveContainer("spw_" + TransformSaveUtils.GetIdOfTransform(transform));
        SaveManager.Instance.UpdateSave(cont);
    }
}
