/*
 * Holds player items in a fixed set of rack slots, shows a model for each stored item, and on
 * every game minute lowers the wetness of clothing and raises the curing of skins, faster when a
 * temperature volume at the rack has a heater. The slot count comes from the display slot
 * transforms, and Slots is kept as a list of the same length, with null for an empty slot. The
 * backpack interface drives changes through the slot handler methods, which take items from or
 * return them to the survivor's equipment, redraw previews and refresh the interface. Slot
 * contents are written to and read back from a save container keyed by the transform's id.
 */
using MelleLio.Engine.Saves;
using MelleLio.Game.Environment;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.UI;
using static MelleLio.UI.Character.UIInventory;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Interactables
{
    using Engine.Environment;

    [HideMonoScript]
    public class DryingRack : InteractionLogic, IEnvironmentTimeListener, ISaveable, IInventorySlotIOHandler
    {
        #region FIELDS

        /// <summary>
        /// Each transform is one slot: the count sets SlotsLimit, and a stored item's rack model is
        /// spawned as its child.
        /// </summary>
        [Title("Drying Rack Settings")]
        [SerializeField, ListDrawerSettings(DraggableItems = false, AlwaysAddDefaultValue = true)]
        private List<Transform> displaySlots = new();
        /// <summary>
        /// Looked up through the localization manager and formatted with the zero-based slot index,
        /// so the first slot's label is built with 0.
        /// </summary>
        [HeaderAttribute("Slot Localization")]
        public string slotFormatLocaleId = "Slot {0}";

        /// <summary>
        /// Scales every minute's drying and curing step while a heater is nearby; with 1.5,
        /// clothing with DrySpeedRack 6 loses 6 / 60 * 1.5 = 0.15 wetness a minute instead of 0.1.
        /// </summary>
        [SerializeField, Range(1, 2)]
        private float fireNearbyMultiplier;

        /// <summary>
        /// Only items whose reference is in this list pass AllowSlotInput.
        /// </summary>
        [SerializeField]
        private List<EquipmentItem> allowedItems;
        #endregion

        #region PROPERTIES
        public int SlotsLimit => displaySlots.Count;
        public List<Transform> DisplaySlots { get => displaySlots; }
        public float FireNearbyMultiplier { get => fireNearbyMultiplier; }

        /// <summary>
        /// One entry per display slot, null when empty; indexes match displaySlots and the string
        /// identifiers handed to the interface.
        /// </summary>
        public List<EquipmentItemRuntime> Slots { get; set; }

        /// <summary>
        /// Fetched from the environment core on the first minute tick that finds an occupied slot,
        /// then reused.
        /// </summary>
        private EnvironmentModuleTemperature EnvironmentModuleTemperature { get; set; }

        protected void OnEnable()
        {
            // A list that already holds entries is kept; otherwise SlotsLimit nulls are added so
            // every slot index is valid.
            if (Slots == null || Slots.Count == 0)
            {
                Slots = new();
                for (var i = 0; i < SlotsLimit; i++)
                {
                    Slots.Add(null);
                }
            }

            // Registration is what makes OnEnvironmentMinutePassed run for this rack.
            EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
        }

        private void OnDisable()
        {
            // Deregisters only while the core instance still exists.
            if (EnvironmentCore.Instance)
            {
                EnvironmentCore.instance.DeregisterTimeListener(this);

            }

        }
        #endregion

        #region RUNTIME
        /// <summary>
        /// Builds one interface descriptor per slot, holding the item or null, the slot index as a
        /// string identifier, the curing value as progress, the slot's world position and a
        /// localized label. It then shows the craft backpack view with a callback that ends the
        /// interaction.
        /// </summary>
        private void RefreshSlots(bool show)
        {
            List<MelleLio.UI.Character.UIInventory.InventoryOutputDescriptor> outputDescriptors = new();
            for (var i = 0; i < Slots.Count; i++)
            {
                MelleLio.UI.Character.UIInventory.InventoryOutputDescriptor desc = new();

                desc.currentInstance.Add(Slots[i]);
                desc.handler = this;
                desc.identifier = i.ToString();
                desc.progressor = (Slots[i] != null) ? Slots[i].MaterialSkinCured : 0;
                desc.worldPos = displaySlots[i].position;
                desc.label = string.Format(Engine.Localization.LocalizationManager.GetString(slotFormatLocaleId), i);
                outputDescriptors.Add(desc);
            }

            SurvivorEquipmentInstance.ShowBackpackInterface(EquipmentItem.BackpackCategory.Craft, outputDescriptors, show, () => InteractionEntity.InteractOver());
        }

        public override void Initialize(Survivor.SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = default)
        {
            base.Initialize(survivorCoreInstance);
            // Passes true when the interaction starts; the slot handlers pass false after each
            // change.
            RefreshSlots(true);
        }

        public override void Deinitialize()
        {
            base.Deinitialize();
        }

        void IInventorySlotIOHandler.OnSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
        {
            // The identifier is the index string set in RefreshSlots, so it parses straight back
            // to a slot index.
            var slot = int.Parse(slotIdentifier);

            // COLLECT ANY ITEM ALREADY HERE
            if (Slots[slot] != null)
            {
                // A swap: the current occupant goes back to the survivor first, so it is not lost
                // when Input overwrites the slot.
                Output(slot);
            }

            // PUT THE NEW ITEM
            Input(slot, itemInstance);

            // REFRESH STORAGE SLOTS
            RefreshSlots(false);
        }
        /// <summary>
        /// Only the item's reference is checked against allowedItems; the slot identifier plays no
        /// part.
        /// </summary>
        bool IInventorySlotIOHandler.AllowSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
        {
            return allowedItems.Contains(itemInstance.Reference);
        }

        void IInventorySlotIOHandler.OnSlotOutput(string slotIdentifier)
        {
            var slot = int.Parse(slotIdentifier);

            // COLLECT ITEM
            Output(slot);

            // REFRESH SLOTS
            RefreshSlots(false);
        }

        /// <summary>
        /// Clears the slot without giving the item back to the survivor, unlike OnSlotOutput, and
        /// does not rebuild the interface.
        /// </summary>
        void IInventorySlotIOHandler.OnSlotDestroy(string slotIdentifier)
        {
            var slot = int.Parse(slotIdentifier);
            Slots[slot] = null;

            // REFRESH SLOTS
            for (var i = slot; i < SlotsLimit; i++)
            {
                RefreshPreview(i);
            }
        }

        /// <summary>
        /// fromPlayer is false when loading a save, because that item was never in the survivor's
        /// inventory and must not be removed from it.
        /// </summary>
        private void Input(int slot, EquipmentItemRuntime itemInstance, bool fromPlayer = true)
        {
            // SET VISUALS FOR THE PLAYER TO SEE THE ITEM HERE
            Slots[slot] = itemInstance;
            if (fromPlayer)
            {
                SurvivorEquipmentInstance.RemoveItem(itemInstance);
            }
            RefreshPreview(slot);
        }

        private void RefreshPreview(int slot)
        {
            // A missing transform logs an error and skips drawing, so the item stays stored but is
            // not shown.
            if (displaySlots[slot] == null) // slot has an invalid spawn point
            {
                Debug.LogError("Trying to instantiate object on storage with invalid spawn point");
                return;
            }

            // Removes every existing child model so a slot never shows two items; going backwards
            // keeps child indexes valid.
            for (var i = displaySlots[slot].childCount - 1; i >= 0; i--) // DELETING PREVIOUS MODEL CHILDS
            {
                Destroy(displaySlots[slot].GetChild(i).gameObject);
            }

            // Items with no rack prefab are stored but draw nothing.
            if (Slots[slot] != null && Slots[slot].Reference.DryRackPrefab != default)
            {
                var obJ = Instantiate(Slots[slot].Reference.DryRackPrefab, displaySlots[slot]).transform;
                // Reset so the model sits exactly on the slot transform.
                obJ.localPosition = Vector3.zero;
                obJ.localRotation = Quaternion.identity;
            }
        }

        private void Output(int slot)
        {
            // Emptying an empty slot does nothing.
            if (Slots[slot] == null) // already empty
            {
                return;
            }

            SurvivorEquipmentInstance.AddItem(Slots[slot], false, false); // SEND ITEM TO PLAYER INVENTORY
            Slots[slot] = null;

            // REFRESH SLOTS
            for (var i = slot; i < SlotsLimit; i++)
            {
                RefreshPreview(i);
            }
        }

        /// <summary>
        /// Returns wetness for clothing, curing for crafting items, and 0 for an empty slot or any
        /// other item; dividing by 1f leaves the value unchanged.
        /// </summary>
        public float GetProcessedValue(int slot)
        {
            float percentage = 0;

            if (Slots[slot] == null)
            {
                return percentage;
            }

            if (Slots[slot].Reference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Clothing))
            {
                percentage = Slots[slot].ActualWetness / 1f;
            }
            else if (Slots[slot].Reference.IsClass(EquipmentItem.ItemType.Crafting))
            {
                percentage = Slots[slot].MaterialSkinCured / 1f;
            }

            return percentage;
        }
        #endregion

        public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
            for (var slot = 0; slot < SlotsLimit; slot++)
            {
                if (Slots[slot] != null)
                {
                    // Only fetched once a slot is occupied, so an empty rack never looks the
                    // module up.
                    if (EnvironmentModuleTemperature == null)
                    {
                        EnvironmentModuleTemperature = enviCoreInstance.GetComponent<EnvironmentModuleTemperature>();
                    }

                    var multiplier = 1f;

                    // Any volume at the rack with at least one heater sets the multiplier; several
                    // heated volumes still apply it once, not multiplied together.
                    foreach (var vol in EnvironmentModuleTemperature.EvaluateVolumes(transform.position))
                    {
                        if (vol.HeaterInstances.Count > 0)
                        {
                            multiplier = FireNearbyMultiplier;
                        }
                    }

                    if (Slots[slot].Reference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Clothing))
                    {
                        // DrySpeedRack is a per-hour rate: 3 removes 0.05 wetness a minute, or 3
                        // per game hour without a fire.
                        Slots[slot].ActualWetness -= Slots[slot].Reference.DrySpeedRack / 60f * multiplier;
                    }

                    if (Slots[slot].Reference.IsClass(EquipmentItem.ItemType.Crafting, EquipmentItem.CraftingSubType.Skin))
                    {
                        // CuringSpeed is a per-day rate: 1.44 adds 1.44 / 24 / 60 = 0.001 a
                        // minute, reaching 1.44 after a full game day without a fire.
                        Slots[slot].MaterialSkinCured += Slots[slot].Reference.CuringSpeed / 24f / 60f * multiplier;
                    }
                }
            }
        }

        /// <summary>
        /// Only minute ticks change slot contents.
        /// </summary>
        public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance) { }
        public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance) { }

        #region BASE SAVES
        /// <summary>
        /// Starts from a fresh list of nulls, so a rack with no save container loads empty.
        /// </summary>
        public override void OnGameLoaded()
        {
            base.OnGameLoaded();

            Slots = new List<EquipmentItemRuntime>();

            for (var i = 0; i < SlotsLimit; i++)
            {
                Slots.Add(null);
            }

            // GET SAVE FILE
            SaveContainer saveDryingRack = SaveManager.Instance.ReadContainer("dryingRack_" + transform.GetIdOfTransform());

            // No container for this transform id leaves every slot empty.
            if (saveDryingRack == null)
            {
                return;
            }

            // GET ITEMS ON RACK
            var itemSaves = saveDryingRack.GetEntry<List<EquipmentItemRuntime.Saveable>>("items");

            // SPAWN ITS OBJECTS RUNTIME
            for (var i = 0; i < itemSaves.Count; i++)
            {
                EquipmentItemRuntime.Saveable saveItem = itemSaves[i];
                // Saved entries whose reference id is not in the item database are skipped.
                var offlineItem = SurvivorEquipment.Instance.ItemDatabase.Items.Find(x => x.Id == saveItem.referenceId);
                if (offlineItem != null)
                {
                    EquipmentItemRuntime item = new(offlineItem);
                    item.SetupFromSave(saveItem, SurvivorEquipment.Instance.ItemDatabase);

                    // Slots are filled by position in the saved list, which holds only occupied
                    // slots, so items saved in slots 1 and 3 reload into slots 0 and 1.
                    Input(i, item, false);
                }
            }


        }

        /// <summary>
        /// Writes one container per rack under the same key OnGameLoaded reads, holding a Saveable
        /// for each occupied slot.
        /// </summary>
        public override void OnGameSaving()
        {
            base.OnGameSaving();

            // PRE-MAKE SAVE ENTRY
            SaveContainer saveEntry = new("dryingRack_" + transform.GetIdOfTransform());

            // GET ALL ITEMS NOT NULL
            List<EquipmentItemRuntime.Saveable> saveables = new();
            for (var i = 0; i < Slots.Count; i++)
            {
                if (Slots[i] != null)
                {
                    saveables.Add(new EquipmentItemRuntime.Saveable(Slots[i]));
                }
            }


            // SAVE INTO ENTRY
            saveEntry.SetEntry("items", saveables);

            // UPDATE ENTRY
            SaveManager.Instance.UpdateSave(saveEntry);
        }

        /// <summary>
        /// Draws a small blue sphere at each assigned display slot in the editor scene view.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;
            foreach (var display in displaySlots)
            {
                if (display != null)
                {
                    Gizmos.DrawSphere(display.position, 0.035f);
                }
            }

        }
        #endregion
    }
}
