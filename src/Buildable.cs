/*
 * Collects required inventory items into a placed construction site one at a time, and spawns the
 * recipe's result building in its place once every requirement is met. OnEnable clears the item
 * list, sets the first needed item, builds the preview copies and starts the abandon timer. Each
 * Initialize call moves at most one item from the survivor's equipment into AddedItems and
 * advances NextItem. RefreshVisuals maps the number of stored items onto preview slots, the save
 * hooks persist AddedItems under a key built from the transform, and harvesting hands every stored
 * item back and removes the site.
 */
using MelleLio.Engine.Localization;
using MelleLio.Engine.Saves;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Building;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
#nullable enable

// This is used to add new in-game things that are made out of inventory items (houses, workbenches, etc)
public class Buildable : InteractionLogic, ISaveable, IFirstPersonInteractionListener
{
    [InlineEditor(InlineEditorModes.GUIOnly)] public BuildingRecipe recipe = null!;
    /// <summary>
    /// Seconds to wait after enabling before the site removes itself if nothing has been added to
    /// it yet.
    /// </summary>
    [Space][SerializeField] public int emptyTimeout = 60;
    public List<GameObject> previewInstances = null!;
    public Material previewMaterial = null!;
    [SerializeField] private AudioSource harvestableAudio = null!;
    [SerializeField] private AudioClip harvestableAudioClip = null!;
    [SerializeField]
    public string requirementStringLocaleId = "{0} Required";

    /// <summary>
    /// Items already taken from the survivor, in the order they were added; their total count
    /// decides which preview slots look filled.
    /// </summary>
    private List<EquipmentItemRuntime> AddedItems { get; set; } = null!;
    /// <summary>
    /// The item the player must bring next; IsAllowed checks the survivor's equipment for it.
    /// </summary>
    private EquipmentItem? NextItem { get; set; }

    protected void OnEnable()
    {
        AddedItems = new List<EquipmentItemRuntime>();
        // Requires a recipe with at least one requirement, since index 0 is read directly.
        NextItem = recipe.RequiredItems[0].ItemReference;
        StartCoroutine(TimeoutRoutineTask());

        for (var i = 0; i < previewInstances.Count; i++)
        {
            // Each preview gets a child clone of itself carrying previewMaterial, at the same
            // position and rotation with unit local scale so it takes its parent's size;
            // RefreshVisuals later toggles the first child as the unfilled look.
            var i2 = Instantiate(previewInstances[i], previewInstances[i].transform);
            i2.transform.SetPositionAndRotation(previewInstances[i].transform.position, previewInstances[i].transform.rotation);
            i2.transform.localScale = Vector3.one;

            i2.GetComponent<MeshRenderer>().material = previewMaterial;
        }

        RefreshVisuals();
    }

    public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic? parentLogic = null)
    {
        base.Initialize(survivorCoreInstance, parentLogic);

        // Finds the first requirement still short of its count and takes one matching item. With
        // A×2 then B×1, the first call adds one A and stops because 0+1<2. The second adds the
        // other A and sets NextItem to B. The third skips the full A, adds B, and because B is the
        // last requirement it spawns the building and destroys this site.
        for (var i = 0; i < recipe.RequiredItems.Count; i++)
        {
            var currentCountFor = GetCountFor(recipe.RequiredItems[i].ItemReference);
            if (currentCountFor < recipe.RequiredItems[i].Count)
            {
                var foundItem = SurvivorEquipmentInstance.FindItem(recipe.RequiredItems[i].ItemReference, 1f);
                if (foundItem == null)
                {
                    // Nothing matching in the equipment, so the loop stops without changing any
                    // state.
                    break;
                }

                AddedItems.Add(foundItem);
                SurvivorEquipmentInstance.RemoveItem(foundItem);
                RefreshVisuals();
                InteractionEntity.InteractOver();

                harvestableAudio.clip = harvestableAudioClip;
                harvestableAudio.Play();

                if (currentCountFor + 1 < recipe.RequiredItems[i].Count)
                {
                    //Yeah we added but still haven't filled it
                    break;
                }

                // Reaching the last index with it now full means every earlier requirement was
                // already skipped as full, so the build is complete.
                if (i + 1 >= recipe.RequiredItems.Count)
                {
                    // The result copies this site's position, rotation and scale, and the quest
                    // trigger fires before the site is destroyed.
                    var instantiatedBuilding = Instantiate(recipe.ResultBuilding);
                    instantiatedBuilding.transform.position = transform.position;
                    instantiatedBuilding.transform.rotation = transform.rotation;
                    instantiatedBuilding.transform.localScale = transform.localScale;
                    QuestManager.Instance.OnObjectiveCustomTriggerTracked(recipe.OnBuiltQuestTrigger);
                    Destroy(gameObject);
                }
                else
                {
                    NextItem = recipe.RequiredItems[i + 1].ItemReference;
                }
                break;
            }
        }

        InteractionEntity.InteractOver();
    }

    public override string GetUnallowedMessage(SurvivorCore survivorCoreInstance)
    {
        // Calls the base class check rather than the override below; when it passes, the message
        // names NextItem, or is empty when there is no next item.
        if (base.IsAllowed(survivorCoreInstance))
        {
            if (NextItem == null) return string.Empty;
            return string.Format(LocalizationManager.GetString(requirementStringLocaleId), NextItem.UiNameString);
        }

        return base.GetUnallowedMessage(survivorCoreInstance);
    }

    public override bool IsAllowed(SurvivorCore survivorCoreInstance)
    {
        // Allowed only when the equipment holds NextItem and the handheld slot is either not
        // overridden or locked with exactly the id compared below.
        var result = survivorCoreInstance.SurvivorEquipmentInstance.ContainsItem(NextItem, 1f);

        var handheldOverrideCheck = !survivorCoreInstance.SurvivorEquipmentInstance.HandheldOverrided
                || survivorCoreInstance.SurvivorEquipmentInstance.HandheldOverridedLockId == "woodlog";

        return handheldOverrideCheck && result;
    }

    public void TakeBack(SurvivorCore survivorCoreInstance)
    {
        // Each stored item goes back into the equipment, and those whose ReferenceId contains the
        // compared substring are then passed to DropItem. AddedItems is left as it is because the
        // site is destroyed right after.
        foreach (var addedItem in AddedItems)
        {
            survivorCoreInstance.SurvivorEquipmentInstance.AddItem(addedItem, false, false);

            if (addedItem.ReferenceId.Contains("wood_log"))
            {
                survivorCoreInstance.SurvivorEquipmentInstance.DropItem(addedItem);
            }
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Matches by item reference, so each requirement counts only its own item type.
    /// </summary>
    private int GetCountFor(EquipmentItem reference)
    {
        return AddedItems.Count(x => x.Reference == reference);
    }

    private void RefreshVisuals()
    {
        // Slots are filled against the total number of stored items, whatever their type. With
        // three previews and two items, slots 0 and 1 show their real mesh and slot 2 shows its
        // first child instead.
        for (var i = 0; i < previewInstances.Count; i++)
        {
            var enabled = i < AddedItems.Count;
            previewInstances[i].GetComponent<MeshRenderer>().enabled = enabled;
            previewInstances[i].transform.GetChild(0).gameObject.SetActive(!enabled);
        }
    }

    private IEnumerator TimeoutRoutineTask()
    {
        yield return new WaitForSeconds(emptyTimeout);
        // Checked only once, after the wait; a site that received even one item, or whose
        // component has been disabled, stays.
        if (AddedItems.Count == 0 && enabled)
        {
            Destroy(gameObject);
        }
    }

    public override void OnGameSaving()
    {
        base.OnGameSaving();

        // The key must match the one OnGameLoaded reads, so both build it from the same transform
        // id.
        var container = new SaveContainer($"bld_{transform.GetIdOfTransform()}");

        var savedItems = new List<EquipmentItemRuntime.Saveable>();
        // Null entries are skipped, so the saved list may be shorter than AddedItems.
        foreach (var item in AddedItems.Where(item => item != null))
        {
            savedItems.Add(new EquipmentItemRuntime.Saveable(item));
        }
        container.SetEntry("i", savedItems);

        SaveManager.Instance.UpdateSave(container);
    }

    public override void OnGameLoaded()
    {
        base.OnGameLoaded();

        var container = SaveManager.Instance.ReadContainer($"bld_{transform.GetIdOfTransform()}");
        // With no saved entry, the state set up by OnEnable is kept.
        if (container == null) return;

        var items = container.GetEntry<List<EquipmentItemRuntime.Saveable>>("i");
        AddedItems = new List<EquipmentItemRuntime>();
        foreach (var savedItem in items)
        {
            // Saved items whose id is not in the item database are skipped.
            var itemDef = SurvivorEquipment.Instance.ItemDatabase.Items.Find(x =>
                x.Id == savedItem.referenceId);
            if (itemDef == null) continue;
            var unpackedItem = new EquipmentItemRuntime(itemDef);
            unpackedItem.SetupFromSave(savedItem, SurvivorEquipment.Instance.ItemDatabase);
            AddedItems.Add(unpackedItem);
        }

        // NextItem becomes the first requirement that is still short; if all are met, it keeps its
        // current value.
        foreach (var required in recipe.RequiredItems)
        {
            if (GetCountFor(required.ItemReference) < required.Count)
            {
                NextItem = required.ItemReference;
                break;
            }
        }

        RefreshVisuals();
    }

    void IFirstPersonInteractionListener.OnTake(SurvivorCore survivorInstance)
    {
    }

    void IFirstPersonInteractionListener.OnEat(SurvivorCore survivorInstance)
    {
    }

    /// <summary>
    /// Harvesting the site returns every stored item and removes the site; the other listener hooks
    /// do nothing.
    /// </summary>
    void IFirstPersonInteractionListener.OnHarvest(SurvivorCore survivorInstance)
    {
        TakeBack(survivorInstance);
    }

    void IFirstPersonInteractionListener.OnDestruction(SurvivorCore survivorInstance)
    {
    }

    private void OnDrawGizmosSelected()
    {
        // Editor-only aid that shows the placement checking radius; it is skipped when no recipe
        // is assigned.
        if (recipe == null) return;
        Gizmos.DrawSphere(transform.position, recipe.PlacementCheckingRadius);
    }
}
