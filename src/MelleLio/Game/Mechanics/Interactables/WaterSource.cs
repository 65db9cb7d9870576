/*
 * Runs a water source where the survivor either slots an empty container to fill over time or
 * drinks directly. A container dropped into the slot takes active decay and leaves the inventory.
 * If it is not broken, it is held in ContainerInstance while FillRoutine advances FillProgress
 * toward 1 over secondsToFill seconds and drives the slot's progress bar. On completion the
 * coroutine creates the yield item in the survivor's equipment, links it to the container, and
 * reopens the backpack on the liquids category. Removing the container or ending the interaction
 * clears ContainerInstance, which stops the fill loop on its next frame.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using Sirenix.Serialization;
using MelleLio.Engine;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.UI.Character;
using Object = UnityEngine.Object;

namespace MelleLio.Game.Mechanics.Interactables
{
    public class WaterSource : InteractionLogic, IInventorySlotIOHandler, IFirstPersonInteractionListener
    {
        /// <summary>
        /// Item produced by filling or drinking; its allowedContainers list decides which items the
        /// slot accepts.
        /// </summary>
        public EquipmentItem yieldItem;
        /// <summary>
        /// Fill duration in unscaled seconds; the routine divides by it every frame.
        /// </summary>
        public float secondsToFill = 3.0f;
        public float containerDecayMultiplier = 0.25f;

        [SerializeField] private AudioSource harvestableAudio;
        [SerializeField] private AudioClip harvestableAudioClip;
        /// <summary>
        /// When true, produced water gets FoodStatCooked = 1, otherwise 0.
        /// </summary>
        public bool safe;
        
        /// <summary>
        /// Container currently in the slot; null means the slot is empty and stops any running
        /// fill.
        /// </summary>
        private EquipmentItemRuntime ContainerInstance { get; set; }
        private float FillProgress { get; set; } = 0.0f;
        
        [Header("Slot Localization")]
        public string slotContainerLocaleId = "Container";
        
        private UIInventory.InventoryOutputDescriptor SlotHudDescriptor { get; set; }

        /// <summary>
        /// Position captured at Initialize and used as the slot's world anchor on every refresh.
        /// </summary>
        private Vector3 InitialPosition { get; set; }

        public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            InitialPosition = transform.position;
            
            base.Initialize(survivorCoreInstance, parentLogic);
            
            RefreshSlots(true);
        }

        public override void Deinitialize()
        {
            base.Deinitialize();

            // A container still in the slot is returned to the survivor, and clearing the field
            // stops a running fill on its next frame.
            if (ContainerInstance != null)
            {
                SurvivorEquipmentInstance.AddItem(ContainerInstance, false, false);
                ContainerInstance = null;
            }
        }
        
        /// <summary>
        /// Rebuilds the single container slot and keeps the descriptor so FillRoutine can update
        /// its progress. taken switches the backpack filter from containers to liquids after a fill
        /// completes.
        /// </summary>
        private void RefreshSlots(bool show, bool taken = false)
        {
            List<UIInventory.InventoryOutputDescriptor> descriptors = new List<UIInventory.InventoryOutputDescriptor>();

            SlotHudDescriptor = new UIInventory.InventoryOutputDescriptor();

            SlotHudDescriptor.currentInstance.Add(ContainerInstance);
            SlotHudDescriptor.handler        = this;
            SlotHudDescriptor.label = LocalizationManager.GetString(slotContainerLocaleId);
            SlotHudDescriptor.identifier     = string.Empty;
            SlotHudDescriptor.worldPos       = InitialPosition;
            descriptors.Add(SlotHudDescriptor);

            SurvivorEquipmentInstance.ShowBackpackInterface(taken ? EquipmentItem.BackpackCategory.Liquids : EquipmentItem.BackpackCategory.Containers, descriptors, show, () => { InteractionEntity.InteractOver(); });
        }

        private IEnumerator FillRoutine()
        {
            FillProgress = 0.0f;
            
            while (FillProgress < 1.0f)
            {
                // Progress advances once per frame using unscaled time, so it does not depend on
                // Time.timeScale. With secondsToFill 3 and a 0.016 s frame, each step adds about
                // 0.0053, which takes about 188 frames.
                yield return new WaitForEndOfFrame();

                FillProgress = Mathf.Clamp01(FillProgress + Time.unscaledDeltaTime * (1.0f / secondsToFill));
                SlotHudDescriptor.progressor = FillProgress;

                // Checked after the progress update: if the container was taken out or the
                // interaction ended, the routine stops without producing water.
                if (ContainerInstance == null)
                {
                    yield break;
                }

                // Replays the grab animation whenever the animation queue is empty, so it loops
                // for the whole fill.
                if (AnimationQueue == 0)
                {
                    PlayInteractableAnimation("a_grab");
                }
            }
            
            // The new item starts with zero decay, takes its safety flag from safe, and carries
            // the container so it stays attached to the water.
            EquipmentItemRuntime outputInstance = SurvivorEquipmentInstance.CreateAndAddItem(yieldItem, false, false);
            outputInstance.ActualDecayLevel = 0.0f;
            outputInstance.FoodStatCooked = safe ? 1 : 0;
            outputInstance.containerItem = ContainerInstance;
            ContainerInstance = null;
            
            RefreshSlots(false, true);
        }

        bool IInventorySlotIOHandler.AllowSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
        {
            // Accepts only containers allowed for the yield item, and only while no container is
            // already held.
            return yieldItem.allowedContainers.Contains(itemInstance.Reference) && ContainerInstance == null;
        }

        void IInventorySlotIOHandler.OnSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
        {
            // The container is worn and taken out of the inventory before the broken check. Only a
            // container that is still intact starts filling and plays the audio.
            SurvivorEquipmentInstance.DecayAddActive(itemInstance, false, 1.0f);
            SurvivorEquipmentInstance.RemoveItem(itemInstance);

            if (!itemInstance.ActualDecayBroken)
            {
                ContainerInstance = itemInstance;
                StartCoroutine(FillRoutine());
                harvestableAudio.clip = harvestableAudioClip;
                harvestableAudio.Play();
            }
            
            RefreshSlots(false);
        }

        void IInventorySlotIOHandler.OnSlotOutput(string slotIdentifier)
        {
            // Gives the container back before any water is produced; the running fill sees null
            // and stops.
            SurvivorEquipmentInstance.AddItem(ContainerInstance, false, false);
            ContainerInstance = null;
            RefreshSlots(false);
        }

        void IInventorySlotIOHandler.OnSlotDestroy(string slotIdentifier)
        {
            ContainerInstance = null;
            RefreshSlots(false);
        }

        #region IFIRSTPERSONINTERACTIONLISTENER

        public void OnTake(SurvivorCore survivorInstance)
        {
        }

        /// <summary>
        /// Drinking in place builds a fresh water item with zero decay and the same safety flag,
        /// then consumes it directly without adding it to the inventory.
        /// </summary>
        public void OnEat(SurvivorCore survivorInstance)
        {
            EquipmentItemRuntime waterInstance = new EquipmentItemRuntime(yieldItem);
            waterInstance.ActualDecayLevel = 0.0f;
            waterInstance.FoodStatCooked   = safe ? 1 : 0;
            
            harvestableAudio.clip = harvestableAudioClip;
            harvestableAudio.Play();
            
            survivorInstance.CharacterAnimationModule.PlayAnimation("a_grab");
            survivorInstance.GetComponent<SurvivorEquipment>().Consume(waterInstance, false, false);
        }

        public void OnHarvest(SurvivorCore survivorInstance)
        {
        }

        public void OnDestruction(SurvivorCore survivorInstance)
        {
        }

        #endregion
    }
}
