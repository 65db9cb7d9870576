/*
 * Stores up to a set number of food items in a list, shows them as one stackable slot in the
 * survivor's backpack screen, and ages and cools them every game minute. Initialize opens that
 * backpack view. The slot handler callbacks move items between the survivor's equipment and Slots,
 * then redraw the view without reopening it. OnEnable registers the box for environment time ticks
 * and OnDisable removes it. Saving writes Slots under "icebox_" plus the transform's id, and
 * loading rebuilds each saved item from the item database and adds it without taking it from the
 * survivor.
 */
using MelleLio.Engine.Saves;
using MelleLio.Engine.Environment;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.UI.Character;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Interactables
{
    [HideMonoScript]
    public class IceBox : InteractionLogic, IEnvironmentTimeListener, ISaveable, IInventorySlotIOHandler
    {
        /// <summary>
        /// Capacity is enforced only by AllowSlotInput and shown in the slot label; Input and
        /// OnGameLoaded add items without checking it.
        /// </summary>
        [Title("Icebox Settings")]
        [SerializeField]
        private int maxMeatSubs = 50;


        #region Properties
        public int MaxMeatSubs
        {
            get { return maxMeatSubs; }
        }

        public EquipmentItemBundle AllowedItems
        {
            get { return allowedItems; }
        }

        public float DecayMultiplier
        {
            get { return decayMultiplier; }
        }

        /// <summary>
        /// Ordered contents. The output and destroy callbacks always act on the last element, so
        /// the UI treats the list as a stack. The list is null until OnEnable first runs.
        /// </summary>
        public List<EquipmentItemRuntime> Slots { get; set; }

        /// <summary>
        /// Fetched lazily from the environment core on the first minute tick that has at least one
        /// stored item, then reused.
        /// </summary>
        private EnvironmentModuleTemperature EnvironmentModuleTemperature { get; set; }
        #endregion


        #region Editor
        [SerializeField]
        [Required]
        [InlineEditor(InlineEditorModes.GUIOnly)]
        private EquipmentItemBundle allowedItems;
        /// <summary>
        /// Passed to AddPassiveDecay for every stored item on every game minute.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f)]
        private float decayMultiplier;
        #endregion


        // Methods
        protected void OnEnable()
        {
            // Creates the list only once, so re-enabling the component keeps the existing
            // contents.
            if (Slots == null)
            {
                Slots = new List<EquipmentItemRuntime>();
            }

            EnvironmentCore.Instance.RegisterTimeListener(this, this.gameObject);
        }
        void OnDisable()
        {
            // A destroyed Unity object converts to false, so deregistration is skipped when the
            // environment core is already gone, for example during scene teardown.
            if (EnvironmentCore.Instance)
            {
                EnvironmentCore.Instance.DeregisterTimeListener(this);
            }
        }
        // InteractionLogic Methods
        public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            base.Initialize(survivorCoreInstance, null);
            // true opens the backpack interface; the slot callbacks later pass false so they only
            // redraw it.
            RefreshSlots(true);
        }
        // The box's contents as one slot of the backpack screen, as Storage and SaltingSpot show theirs.
        private void RefreshSlots(bool show)
        {
            // The UI receives a copy of Slots, not the list itself. The label reads, for example,
            // "3 / 50". There is one slot, so the handlers ignore the identifier. Closing the view
            // ends the interaction through InteractOver.
            var slot = new UIInventory.InventoryOutputDescriptor { currentInstance = new List<EquipmentItemRuntime>(Slots), handler = this, identifier = string.Empty,
                label = $"{Slots.Count} / {MaxMeatSubs}", worldPos = transform.position, allowStack = true };
            SurvivorEquipmentInstance.ShowBackpackInterface(EquipmentItem.BackpackCategory.Food, new List<UIInventory.InventoryOutputDescriptor> { slot }, show, () => InteractionEntity.InteractOver());
        }
        bool IInventorySlotIOHandler.AllowSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
        {
            // Rejects an item type not in AllowedItems, a full box (for example 50 of 50), and an
            // item instance that is already stored.
            return CanInput(itemInstance) && Slots.Count < MaxMeatSubs && !Slots.Contains(itemInstance);
        }
        void IInventorySlotIOHandler.OnSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
        {
            Input(itemInstance);
            RefreshSlots(false);
        }
        void IInventorySlotIOHandler.OnSlotOutput(string slotIdentifier)
        {
            // Hands back the last stored item. On an empty box this passes -1, which Output
            // ignores.
            Output(Slots.Count - 1);
            RefreshSlots(false);
        }
        void IInventorySlotIOHandler.OnSlotDestroy(string slotIdentifier)
        {
            // Discards the last item without returning it to the survivor. Slots must not be empty
            // here, because RemoveAt(-1) throws.
            Slots.RemoveAt(Slots.Count - 1);
            RefreshSlots(false);
        }
        public override void Deinitialize()
        {
            base.Deinitialize();
        }
        /// <summary>
        /// Loading passes fromPlayer false, because the restored item was never in the survivor's
        /// equipment.
        /// </summary>
        public void Input(EquipmentItemRuntime equipmentItem, bool fromPlayer = true)
        {
            Slots.Add(equipmentItem);
            if (fromPlayer)
            {
                SurvivorEquipmentInstance.RemoveItem(equipmentItem);
            }
        }
        public bool CanInput(EquipmentItemRuntime equipmentItem)
        {
            // Allowed only when the bundle holds an item whose Id equals this item's ReferenceId.
            if (AllowedItems.Items.Find(x => x.Id == equipmentItem.ReferenceId) == false)
            {
                return false;
            }
            return true;
        }
        public void Output(int slot)
        {
            // Guards against an empty list and any index outside 0..Count-1, including the -1 that
            // OnSlotOutput produces on an empty box.
            if (Slots.Count == 0 || slot >= Slots.Count || slot < 0)
            {
                return;
            }

            SurvivorEquipmentInstance.AddItem(Slots[slot], false, false);
            Slots.RemoveAt(slot);
        }
        public void OutputAll()
        {
            // Iterates backwards so that each RemoveAt inside Output does not shift indexes that
            // are still to be visited.
            for (int i = Slots.Count - 1; i >= 0; i--)
            {
                Output(i);
            }
        }
        public int GetCurrentMeatSubsCount()
        {
            return Slots.Count;
        }

        // IEnvironmentTimeListener
        public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
            // For each item, every minute: apply decay, then move its temperature one
            // TemperatureDropSpeed step toward the box's environment temperature.
            foreach (EquipmentItemRuntime item in Slots)
            {
                EquipmentItem itemRef = item.Reference;

                float actualTemp = item.ActualTemperature;
                item.AddPassiveDecay(DecayMultiplier);

                // The lookup sits inside the loop, so an empty box never fetches the module.
                if (EnvironmentModuleTemperature == null)
                {
                    EnvironmentModuleTemperature = enviCoreInstance.GetComponent<EnvironmentModuleTemperature>();

                }

                float desTemp = EnvironmentModuleTemperature.Evaluate(this.transform.position, true, false);

                // Example with speed 2 and target 4. An item at 10 gives 10-2=8>4, so it drops to
                // 8. An item at 5 gives 7 (not <4) and 3 (not >4), so it stays. Items settle
                // within one step of the target instead of overshooting.
                if (item.ActualTemperature + itemRef.TemperatureDropSpeed < desTemp)
                {
                    item.AddTemperature(itemRef.TemperatureDropSpeed);
                }
                else if (item.ActualTemperature - itemRef.TemperatureDropSpeed > desTemp)
                {
                    item.AddTemperature(-itemRef.TemperatureDropSpeed);
                }
            }
        }
        public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
        {

        }
        public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
        {

        }

        public override void OnGameLoaded()
        {
            base.OnGameLoaded();
            // Same key that OnGameSaving writes. With no container, the box keeps whatever it
            // already holds.
            SaveContainer container = SaveManager.Instance.ReadContainer("icebox_" + TransformSaveUtils.GetIdOfTransform(transform));
            if (container == null)
            {
                return;
            }

            foreach (EquipmentItemRuntime.Saveable item in container.GetEntry<List<EquipmentItemRuntime.Saveable>>("contents"))
            {
                // Saved entries whose referenceId is no longer in the item database are skipped.
                EquipmentItem foundItem = SurvivorEquipment.Instance.ItemDatabase.Items.Find(x => x.Id == item.referenceId);
                if (foundItem == null)
                {
                    continue;
                }

                EquipmentItemRuntime newItem = new EquipmentItemRuntime(foundItem);
                newItem.SetupFromSave(item, SurvivorEquipment.Instance.ItemDatabase);

                // Appends to whatever Slots already holds, without removing anything from the
                // survivor.
                Input(newItem, false);
            }

        }

        public override void OnGameSaving()
        {
            base.OnGameSaving();
            // The key must match the one OnGameLoaded reads.
            SaveContainer container = new SaveContainer("icebox_" + TransformSaveUtils.GetIdOfTransform(transform));
            List<EquipmentItemRuntime.Saveable> items = new List<EquipmentItemRuntime.Saveable>();

            foreach (EquipmentItemRuntime item in Slots)
            {
                // Null entries are left out of the save.
                if (item != null)
                {
                    items.Add(new EquipmentItemRuntime.Saveable(item));
                }
            }

            container.SetEntry("contents", items);

            SaveManager.Instance.UpdateSave(container);
        }
    }

}
