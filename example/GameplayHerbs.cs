using System.Collections.Generic;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Herbs;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor.Equipment;
using UnityEngine;
using UnityEngine.Events;

// The herbs of a clearing west of the beach: rose hip shrubs to harvest by hand, spread on the ground (not on its slopes) by the
// herb manager's "spawn all" button, as the editor spreads them before the scene is saved.
public static partial class Gameplay
{
    private static void BuildHerbs()
    {
        GameObject shrub = EngineHost.Prefab("Rosehip", go =>
        {
            go.layer = LayerMask.NameToLayer("Interactable");
            Kit.Add<BoxCollider>(go, "size", new Vector3(0.6f, 0.5f, 0.6f), "center", new Vector3(0f, 0.25f, 0f));
            InteractionEntity entity = Kit.Add<InteractionEntity>(go, "hoverTitleLocaleId", "item_rosehip", "hoverDescriptionLocaleId", "entity_harvest");
            Kit.Add<HarvestableSimple>(go, "resultingItems", new List<EquipmentItemStack> { new EquipmentItemStack(GameData.Rosehip, 2) },
                "energyStat", GameData.Energy, "energyUsed", -0.01f, "harvestableAudio", go.AddComponent<AudioSource>(), "baseObjectGraphics", Kit.Obj("Leaves", go), "onHarvestQuestTrigger", "",
                "onHarvestedEvent", new UnityEvent(), "salvagingToolsRequired", false);
            Kit.Add<InteractionTrigger>(go, "interactableTarget", entity);
        });
        GameObject herbs = Kit.Obj("Herbs");
        HerbManager manager = Kit.Add<HerbManager>(herbs, "herbSpawnLayers", (LayerMask)LayerMask.GetMask("Default"));
        GameObject clearing = Kit.Obj("Clearing", herbs);
        clearing.transform.position = new Vector3(-12f, 0f, -25f);
        Kit.Add<HerbVolume>(clearing, "spawnRadius", 6f, "totalHerbsAllowed", 4, "herbReferences", new List<HerbDescriptor>
        {
            Kit.Set(new HerbDescriptor(), "prefabReference", shrub, "groupingCount", 2, "groupingRadius", 1.5f),
        });
        // The same spread at every load, as a saved scene holds it; the game's own draws then go on from a seed drawn from its own sequence.
        int resume = Random.Range(0, int.MaxValue);
        Random.InitState(7);
        manager.SpawnAll();
        Random.InitState(resume);
    }
}
