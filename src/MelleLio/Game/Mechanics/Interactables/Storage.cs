/*
 * Holds equipment items in slots and shows worldspace previews of stored items on display
 * transforms. Each slot is a fixed-length list of places, and null marks an empty place.
 * Initialize or OnGameLoaded builds Slots with min(inputSlots, AllowedItems.Count) lists of
 * SlotsLimit places each. Interaction opens the backpack interface with one descriptor per slot,
 * and the interface calls back through the slot IO handler methods to put an item in, take one out
 * or destroy one, each of which rebuilds the descriptors. Loot, loaded saves and the held-log
 * shortcut place items through ForceInput instead, while minute ticks age stored items and saving
 * writes each slot's filled places.
 */
using MelleLio.Engine.Environment;
using MelleLio.Engine.Localization;
using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.UI.Character;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace MelleLio.Game.Mechanics.Interactables
{
    [HideMonoScript]
    public class Storage : InteractionLogic, IEnvironmentTimeListener, ILootVolumeChild, ISaveable, IInventorySlotIOHandler
    {
        [Title("Storage Settings")]
        [SerializeField, ListDrawerSettings(DraggableItems = false, AlwaysAddDefaultValue = true)] private List<Transform> displaySlots = new List<Transform>();
        /// <summary>
        /// Capped by AllowedItems.Count wherever slots are built or described, so 3 input slots
        /// with 2 allowed items give 2 slot lists.
        /// </summary>
        [SerializeField] private int inputSlots = 1;
        /// <summary>
        /// RefreshSlots projects this world anchor to the viewport and spreads the slot widgets
        /// sideways around it.
        /// </summary>
        [SerializeField] private Transform singleItemSlotLocation;
        [SerializeField, Required, InlineEditor, Title("Storage Item Settings")] private List<EquipmentItem> allowedItems = null;

        [Header("Slot Localization")]
        public string slotFormatLocaleId = "Slot {0}";

        /// <summary>
        /// Length of every slot list: the number of display slots, or 5 when none are set, which
        /// gives five places per slot and no previews.
        /// </summary>
        public int SlotsLimit => displaySlots.Count > 0 ? displaySlots.Count : 5;

        public List<EquipmentItem> AllowedItems => allowedItems;

        /// <summary>
        /// The outer index is the slot identifier sent to the interface as text, and the inner
        /// entries are places. It stays null until Initialize or OnGameLoaded builds it.
        /// </summary>
        public List<List<EquipmentItemRuntime>> Slots { get; set; }

        /// <summary>
        /// Fetched from the EnvironmentCore passed to the first minute tick that finds a stored
        /// item, then reused.
        /// </summary>
        private EnvironmentModuleTemperature EnvironmentModuleTemperature { get; set; }

        private void OnEnable()
        {
            // Registering here ties the minute ticks that drive decay and temperature to this
            // component being enabled.
            EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
        }

        private void OnDisable()
        {
            // Skips deregistration when EnvironmentCore.Instance is missing or already destroyed.
            if (EnvironmentCore.Instance)
            {
                EnvironmentCore.Instance.DeregisterTimeListener(this);
            }
        }

        /// <summary>
        /// Builds one interface descriptor per slot and passes them, with the show flag and
        /// category, to ShowBackpackInterface.
        /// </summary>
        private void RefreshSlots(bool show, EquipmentItem.BackpackCategory category)
        {
            List<UIInventory.InventoryOutputDescriptor> inputDescriptors = new List<UIInventory.InventoryOutputDescriptor>();

            // None is replaced with Craft, so the interface always gets a concrete category.
            if (category == EquipmentItem.BackpackCategory.None)
            {
                category = EquipmentItem.BackpackCategory.Craft;
            }

            for (int i = 0; i < Mathf.Min(inputSlots, AllowedItems.Count); i++)
            {
                UIInventory.InventoryOutputDescriptor outputDescriptor1 = new UIInventory.InventoryOutputDescriptor();
                // Only filled places go into currentInstance, so a 5-place slot holding 2 items is
                // labelled "2 / 5".
                outputDescriptor1.currentInstance = Slots[i].FindAll(x => x != null);
                outputDescriptor1.label = string.Format(LocalizationManager.GetString(slotFormatLocaleId), $"{outputDescriptor1.currentInstance.Count} / {Slots[i].Count}");
                outputDescriptor1.handler = this;
                outputDescriptor1.allowStack = true;
                // The index as text is what the IO handler methods parse back to find this slot.
                outputDescriptor1.identifier = i.ToString();
                // Widgets are 0.07 viewport units apart. With 3 slots the integer division gives
                // 1, so the offsets are -0.07, 0 and 0.07. With 2 slots they are -0.07 and 0.
                float positionOffset = (i - (Mathf.Min(inputSlots, AllowedItems.Count) / 2)) * 0.07f;
                // Going to viewport space and back keeps the anchor's depth while shifting it
                // sideways on screen.
                Vector3 position = SurvivorCoreInstance.CameraInstance.WorldToViewportPoint(singleItemSlotLocation.position);
                position = new Vector3(position.x + positionOffset, position.y, position.z);
                outputDescriptor1.worldPos = SurvivorCoreInstance.CameraInstance.ViewportToWorldPoint(position);
                inputDescriptors.Add(outputDescriptor1);
            }

            // The callback passed here ends the interaction when the interface invokes it.
            SurvivorEquipmentInstance.ShowBackpackInterface(category, inputDescriptors, show, new UnityAction(delegate ()
            {
                InteractionEntity.InteractOver();
            }));
        }

        /// <summary>
        /// When wood_log is an allowed item, interaction is also allowed while the survivor's
        /// handheld lock id is woodlog, even if the base check refuses.
        /// </summary>
        public override bool IsAllowed(SurvivorCore survivorCoreInstance)
        {
            if (AllowedItems.Find(x => x != null && x.Id == "wood_log") != null)
            {
                return base.IsAllowed(survivorCoreInstance) || survivorCoreInstance.SurvivorEquipmentInstance.HandheldOverridedLockId == "woodlog";
            }
            else
            {
                return base.IsAllowed(survivorCoreInstance);
            }
        }

        public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            base.Initialize(survivorCoreInstance);

            // Slots may already have been filled by OnGameLoaded, and in that case the loaded
            // contents are kept.
            if (Slots == null)
            {
                Slots = new List<List<EquipmentItemRuntime>>();

                for (int i = 0; i < Mathf.Min(inputSlots, AllowedItems.Count); i++)
                {
                    Slots.Add(new List<EquipmentItemRuntime>());

                    for (int j = 0; j < SlotsLimit; j++)
                    {
                        Slots[i].Add(null);
                    }
                }
            }

            // When a log is held, one matching item moves straight into storage and the
            // interaction ends without opening any interface.
            if (AllowedItems.Find(x => x != null && x.Id == "wood_log") != null)
            {
                if (survivorCoreInstance.SurvivorEquipmentInstance.HandheldOverridedLockId == "woodlog")
                {
                    // instant input
                    EquipmentItemRuntime toInput = SurvivorEquipmentInstance.FindItem(AllowedItems.Find(x => x.Id == "wood_log"), 1f);

                    // The item leaves the backpack only if ForceInput found a place for it.
                    if (ForceInput(toInput))
                    {
                        SurvivorEquipmentInstance.RemoveItem(toInput);
                    }

                    InteractionEntity.InteractOver();
                    // Returning here skips RefreshSlots, so no interface opens after the shortcut.
                    return;
                }
            }

            RefreshSlots(true, EquipmentItem.BackpackCategory.Craft);
        }

        public override void Deinitialize()
        {
            base.Deinitialize();
        }

        /// <summary>
        /// Places an item without the interface. It picks the first slot whose first place is
        /// empty, or whose first item has the same reference and which still has an empty place,
        /// then fills that slot's first empty place. It returns false when no slot qualifies.
        /// Unlike AllowSlotInput, it does not consult AllowedItems.
        /// </summary>
        private bool ForceInput(EquipmentItemRuntime equipmentItem)
        {
            List<EquipmentItemRuntime> targetSlot = Slots
                .Find(x => x[0] == null || (x[0].Reference == equipmentItem.Reference &&
                x.FindIndex(y => y == null) >= 0));

            if (targetSlot == null)
            {
                return false;
            }

            int slotIndex = targetSlot.FindIndex(x => x == null);

            if (slotIndex < 0 || slotIndex >= SlotsLimit)
            {
                return false;
            }

            targetSlot[slotIndex] = equipmentItem;

            // The preview is addressed by the place index inside the slot, which is the same index
            // used for displaySlots.
            UpdatePreviews(slotIndex);
            return true;
        }

        /// <summary>
        /// Clears the display transform for a place index. When the first slot list holds an item
        /// at that index, it instantiates the item's first worldspace prefab at the transform's
        /// origin. Indexes past displaySlots are ignored.
        /// </summary>
        private void UpdatePreviews(int slot)
        {
            if (slot >= displaySlots.Count)
            {
                return;
            }

            // Clearing comes before the emptiness check, so emptying a place also removes its old
            // preview.
            displaySlots[slot].DestroyAllChildren();

            if (slot < 0 || slot > Slots[0].Count - 1 || Slots[0][slot] == null)
            {
                return;
            }

            if (Slots[0][slot].Reference.PrefabWorldspace.Count > 0)
            {
                GameObject prefabToApply = Slots[0][slot].Reference.PrefabWorldspace[0];

                if (prefabToApply == null)
                {
                    return;
                }

                Transform newObject = Instantiate(prefabToApply, displaySlots[slot]).transform;
                newObject.localPosition = Vector3.zero;
                newObject.localRotation = Quaternion.identity;
            }
        }

        /// <summary>
        /// Runs for every stored item once per environment minute. It adds one unit of passive
        /// decay and moves the item's temperature one TemperatureDropSpeed step toward the
        /// temperature evaluated at this storage's position.
        /// </summary>
        public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
            if (Slots == null)
            {
                return;
            }

            foreach (List<EquipmentItemRuntime> slot in Slots)
            {
                foreach (EquipmentItemRuntime runtime in slot)
                {
                    if (runtime != null)
                    {
                        runtime.AddPassiveDecay(1);

                        if (EnvironmentModuleTemperature == null)
                        {
                            EnvironmentModuleTemperature = enviCoreInstance.GetComponent<EnvironmentModuleTemperature>();
                        }

                        float newTemperature = EnvironmentModuleTemperature.Evaluate(transform.position);

                        // A step is applied only when the gap is larger than it. With a drop speed
                        // of 2 and surroundings at 15, an item at 10 rises to 12, while an item at
                        // 14 stays put, since 16 is not below 15 and 12 is not above it.
                        if (runtime.ActualTemperature + runtime.Reference.TemperatureDropSpeed < newTemperature)
                        {
                            runtime.AddTemperature(runtime.Reference.TemperatureDropSpeed);
                        }
                        else if (runtime.ActualTemperature - runtime.Reference.TemperatureDropSpeed > newTemperature)
                        {
                            runtime.AddTemperature(-runtime.Reference.TemperatureDropSpeed);
                        }
                    }
                }
            }
        }

        public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance) { }

        public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance) { }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;

            foreach (Transform t in displaySlots)
            {
                if (t != null)
                {
                    Gizmos.DrawSphere(t.position, 0.035f);
                }
            }

            Gizmos.color = Color.green;
        }

        /// <summary>
        /// Builds empty slots if needed, then refills them from the saved container. The saved
        /// outer lists are only iterated, and each item goes wherever ForceInput places it.
        /// </summary>
        public override void OnGameLoaded()
        {
            base.OnGameLoaded();

            if (Slots == null)
            {
                Slots = new List<List<EquipmentItemRuntime>>();

                for (int i = 0; i < Mathf.Min(inputSlots, AllowedItems.Count); i++)
                {
                    Slots.Add(new List<EquipmentItemRuntime>());

                    for (int j = 0; j < SlotsLimit; j++)
                    {
                        Slots[i].Add(null);
                    }
                }
            }

            // The key joins the str_ prefix to the transform id, matching the key written in
            // OnGameSaving.
            SaveContainer container = SaveManager.Instance.ReadContainer("str_" + TransformSaveUtils.GetIdOfTransform(transform));

            if (container == null)
            {
                return;
            }

            foreach (List<EquipmentItemRuntime.Saveable> slot in container.GetEntry<List<List<EquipmentItemRuntime.Saveable>>>("i"))
            {
                foreach (EquipmentItemRuntime.Saveable item in slot)
                {
                    EquipmentItem reference = SurvivorEquipment.Instance.ItemDatabase.Items.Find(x => x.Id == item.referenceId);

                    // Saved items whose id is not in the item database are skipped.
                    if (reference == null)
                    {
                        continue;
                    }

                    EquipmentItemRuntime itemRuntime = new EquipmentItemRuntime(reference);
                    itemRuntime.SetupFromSave(item, SurvivorEquipment.Instance.ItemDatabase);

                    ForceInput(itemRuntime);
                }
            }
        }

        /// <summary>
        /// Writes each slot as a list of its non-null items only. Empty places are not stored, and
        /// slot lengths come back from SlotsLimit on load.
        /// </summary>
        public override void OnGameSaving()
        {
            base.OnGameSaving();

            if (Slots == null)
            {
                return;
            }

            SaveContainer container = new SaveContainer("str_" + TransformSaveUtils.GetIdOfTransform(transform));

            List<List<EquipmentItemRuntime.Saveable>> serializer = new List<List<EquipmentItemRuntime.Saveable>>();

            foreach (List<EquipmentItemRuntime> slot in Slots)
            {
                List<EquipmentItemRuntime.Saveable> newSlot = new List<EquipmentItemRuntime.Saveable>();
                serializer.Add(newSlot);

                foreach (EquipmentItemRuntime runtime in slot)
                {
                    if (runtime != null)
                    {
                        newSlot.Add(new EquipmentItemRuntime.Saveable(runtime));
                    }
                }
            }

            container.SetEntry <List<List<EquipmentItemRuntime.Saveable>>>("i", serializer);

            SaveManager.Instance.UpdateSave(container);
        }

        /// <summary>
        /// The interface passes the slot index as text. The item fills the first empty place,
        /// leaves the backpack and gets its preview, and then the descriptors are rebuilt with the
        /// item's backpack category.
        /// </summary>
        void IInventorySlotIOHandler.OnSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
        {
            List<EquipmentItemRuntime> allowedSlot = Slots[int.Parse(slotIdentifier)];

            if (allowedSlot == null)
            {
                return;
            }

            int emptySlot = allowedSlot.FindIndex(x => x == null);

            if (emptySlot == -1)
            {
                return;
            }

            allowedSlot[emptySlot] = itemInstance;

            SurvivorEquipmentInstance.RemoveItem(itemInstance);
            UpdatePreviews(emptySlot);
            RefreshSlots(false, itemInstance.Reference.backpackDisplayCategory);
        }

        /// <summary>
        /// Accepts an item only when all of these hold: its reference is in AllowedItems, the slot
        /// has an empty place, every stored item shares that reference, and this exact instance is
        /// not already inside. A slot holding item A therefore takes more A but not B.
        /// </summary>
        bool IInventorySlotIOHandler.AllowSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
        {
            List<EquipmentItemRuntime> allowedSlot = Slots[int.Parse(slotIdentifier)];

            if (allowedSlot == null)
            {
                return false;
            }

            if (AllowedItems.Contains(itemInstance.Reference))
            {
                if (allowedSlot.Any(x => x == null) && !allowedSlot.Any(x => x != null && x.Reference != itemInstance.Reference))
                {
                    return !allowedSlot.Contains(itemInstance);
                }
            }

            return false;
        }

        /// <summary>
        /// Takes the last filled place, gives its item back to the backpack, clears the place and
        /// its preview, and rebuilds the descriptors. Taking out a wood_log also hides the backpack
        /// interface.
        /// </summary>
        void IInventorySlotIOHandler.OnSlotOutput(string slotIdentifier)
        {
            List<EquipmentItemRuntime> allowedSlot = Slots[int.Parse(slotIdentifier)];

            if (allowedSlot == null)
            {
                return;
            }

            int value = allowedSlot.FindLastIndex(x => x != null);

            EquipmentItemRuntime previousRuntime = allowedSlot[value];

            SurvivorEquipmentInstance.AddItem(allowedSlot[value], false, false);

            EquipmentItemRuntime temp = allowedSlot[value];
            allowedSlot[value] = null;
            UpdatePreviews(value);
            RefreshSlots(false, temp != null ? temp.Reference.backpackDisplayCategory : EquipmentItem.BackpackCategory.Craft);

            if (previousRuntime.ReferenceId == "wood_log")
            {
                SurvivorEquipmentInstance.HideBackpackInterface();
            }
        }

        /// <summary>
        /// Clears the last filled place and its preview without returning the item to the backpack.
        /// </summary>
        void IInventorySlotIOHandler.OnSlotDestroy(string slotIdentifier)
        {
            List<EquipmentItemRuntime> allowedSlot = Slots[int.Parse(slotIdentifier)];

            if (allowedSlot == null)
            {
                return;
            }

            int value = allowedSlot.FindLastIndex(x => x != null);

            allowedSlot[value] = null;
            UpdatePreviews(value);
            RefreshSlots(false, EquipmentItem.BackpackCategory.Craft);
        }

        /// <summary>
        /// Spawned loot is placed through ForceInput, so an item that finds no place is not stored.
        /// </summary>
        void ILootVolumeChild.OnLootSpawning(EquipmentItemRuntime itemsToAdd)
        {
            ForceInput(itemsToAdd);
        }

        GameObject ILootVolumeChild.GetObjectInstance()
        {
            return gameObject;
        }
    }
}
