/*
 * Holds one unsalted food item taken from the survivor's backpack and salts it over real time. The
 * survivor moves items in and out through the backpack interface, which calls back into the slot
 * handler methods. Each change resets the progress, rebuilds the world model under
 * displayContainer and refreshes the single HUD slot descriptor. Update advances SaltProgress from
 * unscaled frame time and pushes it into that descriptor, while each environment minute adds
 * passive decay to the held item. Only the held item is saved, under a key built from this
 * transform's id.
 */
using System;
using System.Collections.Generic;

using Sirenix.OdinInspector;

using UnityEngine;
using UnityEngine.Events;

using MelleLio.Engine.Environment;
using MelleLio.Engine.Localization;
using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using static MelleLio.UI.Character.UIInventory;

namespace MelleLio.Game.Mechanics.Interactables
{
    public class SaltingSpot : InteractionLogic, IEnvironmentTimeListener, ISaveable, IInventorySlotIOHandler
    {
        /// <summary>
        /// Real seconds of unscaled time for SaltProgress to go from 0 to 1; Update adds
        /// unscaledDeltaTime / secondsToSalt each frame.
        /// </summary>
        [Title("Salting Spot Settings")]
        public float secondsToSalt = 15;

        [Header("Slot Localization")]
        public string slotMeatLocaleId = "Meat";

        public Transform displayContainer;

		/// <summary>
		/// The one held item, or null when empty; while it is held here it is removed from the
		/// survivor's equipment.
		/// </summary>
		private EquipmentItemRuntime Slot { get; set; }
        private float SaltProgress { get; set; } = 0;
        /// <summary>
        /// Descriptor from the latest RefreshSlots call, kept so Update can write progress into the
        /// HUD slot.
        /// </summary>
        private InventoryOutputDescriptor SlotHudDescriptor { get; set; }

        protected void OnEnable()
        {
            EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
        }

        private void OnDisable()
        {
            if (EnvironmentCore.Instance)
            {
                EnvironmentCore.instance.DeregisterTimeListener(this);
            }
        }

        private void Update()
        {
            if(Slot != null)
            {
                // Example: with secondsToSalt 15 at 60 frames per second, each frame adds about
                // 0.0167 / 15 ≈ 0.0011, reaching 1 after about 15 seconds; Clamp01 then holds it
                // at 1, so AddSalt runs on every later frame while the slot stays filled.
                SaltProgress = Mathf.Clamp01(SaltProgress + (Time.unscaledDeltaTime * (1f / this.secondsToSalt)));
                if(SaltProgress >= 1f)
                    Slot.AddSalt();

                if(this.SlotHudDescriptor != null)
                    this.SlotHudDescriptor.progressor = SaltProgress;
                Debug.Log(SaltProgress);
            }
        }

        #region Handling

        private void RefreshSlots(bool show)
        {
            List<InventoryOutputDescriptor> slots = new List<InventoryOutputDescriptor>();

            InventoryOutputDescriptor slotDescriptor;
            // A single slot with an empty identifier; its currentInstance holds the current item,
            // which is null when the spot is empty.
            slots.Add(slotDescriptor = new InventoryOutputDescriptor()
            {
                currentInstance = { this.Slot },
                handler = this,

                identifier = string.Empty,
                label = LocalizationManager.GetString(this.slotMeatLocaleId),
                worldPos = this.displayContainer.position
            });

            this.SlotHudDescriptor = slotDescriptor;
            // The closing callback ends the interaction, so leaving the backpack interface
            // releases the survivor from this spot.
            this.SurvivorEquipmentInstance.ShowBackpackInterface(EquipmentItem.BackpackCategory.Food, slots, show, () => this.InteractionEntity.InteractOver());
        }

        private void RefreshVisuals()
        {
            // Clears the old model first so at most one display model exists; with an empty slot
            // nothing is spawned.
            TransformUtil.DestroyAllChildren(this.displayContainer);

            if (Slot != null)
            {
                // Only the first worldspace prefab is shown, and only if the list has one and it
                // is assigned.
                if (Slot.Reference.PrefabWorldspace.Count > 0 && Slot.Reference.PrefabWorldspace[0])
                {
                    Transform modelInstance = GameObject.Instantiate(Slot.Reference.PrefabWorldspace[0], displayContainer).transform;
                    modelInstance.localPosition = Vector3.zero;
                    modelInstance.localRotation = Quaternion.identity;
                }
            }
        }

        #endregion

        #region Overrides

        public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            base.Initialize(survivorCoreInstance, parentLogic);
            // Opens the backpack on the food category as soon as the interaction starts.
            this.RefreshSlots(true);
        }

        public override void Deinitialize()
        {
            base.Deinitialize();
        }

        #endregion

        #region Inventory IO Handler

        bool IInventorySlotIOHandler.AllowSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
        {
            // Accepts only food consumables that allow salting and aren't salted yet; rejecting
            // the item already in the slot stops it being swapped with itself.
            return
                  itemInstance.Reference.IsClass(EquipmentItem.ItemType.Consumable, EquipmentItem.ConsumableSubType.Food) == true
                && itemInstance.Reference.SaltingAllowed == true
                && itemInstance.FoodStatSalted == false
                && itemInstance != this.Slot;
        }

        void IInventorySlotIOHandler.OnSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
        {
            // Swap: the previous item goes back to the survivor before the new one is taken, so
            // the old item isn't dropped.
            if (this.Slot != null)
            {
                SurvivorEquipmentInstance.AddItem(this.Slot);
            }

            this.Slot = itemInstance;
            this.SurvivorEquipmentInstance.RemoveItem(itemInstance);

            // Progress restarts for each new item.
            this.SaltProgress = 0;
            this.RefreshVisuals();
            this.RefreshSlots(false);
        }

        void IInventorySlotIOHandler.OnSlotOutput(string slotIdentifier)
        {
            this.SurvivorEquipmentInstance.AddItem(this.Slot);
            this.Slot = null;

            this.SaltProgress = 0;
            this.RefreshVisuals();
            this.RefreshSlots(false);
        }

        void IInventorySlotIOHandler.OnSlotDestroy(string slotIdentifier)
        {
            // Unlike OnSlotOutput, the item is dropped without being returned to the survivor.
            this.Slot = null;

            this.SaltProgress = 0;
            this.RefreshVisuals();
            this.RefreshSlots(false);
        }

        #endregion

        #region Environment Time

        public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
            if (this.Slot == null)
                return;

            // Held food ages by one unit of passive decay per environment minute, whatever its
            // salting progress.
            this.Slot.AddPassiveDecay(1f);
        }

        public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
        {
         
        }

        public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
        {
        
        }

        #endregion

        #region Serialization

        public override void OnGameSaving()
        {
            base.OnGameSaving();
            // The key must match the one OnGameLoaded reads; a null entry records an empty spot,
            // and SaltProgress isn't written.
            SaveContainer saveContainer = new SaveContainer("salter_" + TransformSaveUtils.GetIdOfTransform(this.transform));

            if (this.Slot != null)
            {
                saveContainer.SetEntry("item", new EquipmentItemRuntime.Saveable(this.Slot));
            }
            else
            {
                saveContainer.SetEntry<EquipmentItemRuntime.Saveable>("item", null);
            }

            SaveManager.Instance.UpdateSave(saveContainer);
        }

        public override void OnGameLoaded()
        {
            base.OnGameLoaded();
            SaveContainer loader = SaveManager.Instance.ReadContainer("salter_" + TransformSaveUtils.GetIdOfTransform(this.transform));

            if (loader == null)
                return;

            EquipmentItemRuntime.Saveable baseSave = loader.GetEntry<EquipmentItemRuntime.Saveable>("item");

            if (baseSave != null)
            {
                // The item is rebuilt from the database entry with the saved reference id; if no
                // entry matches, Slot is left unchanged.
                var match = SurvivorEquipment.Instance.ItemDatabase.Items.Find(x => x.Id == baseSave.referenceId);

                if (match != null)
                {
                    this.Slot = new EquipmentItemRuntime(match);
                    this.Slot.SetupFromSave(baseSave, SurvivorEquipment.Instance.ItemDatabase);
                }
            }
        }

        #endregion
    }
}
