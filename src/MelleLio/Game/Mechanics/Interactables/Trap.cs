/*
 * Runs a placeable hunting trap: the survivor puts an allowed bait into a single inventory slot,
 * which arms the trap, and hourly environment ticks then roll whether an animal carcass appears.
 * The slot handler methods move the lure between the survivor's inventory and the trap, swap the
 * armed and default visuals and reopen the backpack panel through RefreshSlots. Spawn picks a
 * carcass entry by a random roll and the current bait, builds it with GenerateCarcass and wears
 * down TrapCondition. While a carcass sits in the trap, hourly theft rolls can ravage it and
 * destroy the trap. Condition, state, carcass index and lure are written to and restored from a
 * per-transform save container.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using MelleLio.Engine;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Localization;
using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Skills;
using MelleLio.UI;
using MelleLio.UI.Character;
using Rewired;
using DG.Tweening;
using MelleLio.Game.Mechanics.Interactables;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Application = UnityEngine.Application;
using Object = UnityEngine.Object;
using TMPro;

namespace MelleLio.Game.Mechanics.Interactables
{
    [HideMonoScript]
    public class Trap : InteractionLogic, IEnvironmentTimeListener, ISaveable, IInventorySlotIOHandler
    {
        [Title("Trap Settings")]
        [SerializeField] private float trapChanceOfSpawning = 0.4f;
        [SerializeField] private float trapChanceOfSpawningOutsideVolumes = 0.2f;
        /// <summary>
        /// Condition lost per catch; ActivateTrap also uses it as the margin the trap must still
        /// have before it can be armed again.
        /// </summary>
        [SerializeField] [Range(0.0f, 1.0f)] private float trapConditionLoss = 0.2f;
        
        [Header("Components Settings")]
        [SerializeField] [Required] private Transform trapCarcassSpawnPoint;
        [SerializeField] private GameObject trapDestroyedPrefab;
        [SerializeField] private GameObject trapDestroyedVFX;
        [SerializeField] private GameObject trapDefaultState;
        [SerializeField] private GameObject trapArmedState;

        [Header("Stealing Settings")]
        [SerializeField] [Range(0.0f, 1.0f)] private float trapStealingChance = 0.2f;
        /// <summary>
        /// With the default of 1.0, one theft takes a trap at full condition down to zero and
        /// destroys it.
        /// </summary>
        [SerializeField] [Range(0.0f, 1.0f)] private float trapStealingConditionLoss = 1.0f;

        [Header("Hunting Settings")]
        [SerializeField] [OnValueChanged("HandleRatios", true)] private List<TrapChance> trapCarcasses;
        [SerializeField] private List<EquipmentItem> lureAlowed;

        [Header("Slot Localization")]
        public string slotLureLocaleId = "Lure";
        public string usedLocaleId     = "Trap in use";

        /// <summary>
        /// Starts at 1.0 and only goes down, through catches and thefts; the trap is destroyed once
        /// it would reach zero or below.
        /// </summary>
        public float TrapCondition { get; private set; } = 1.0f;
        public float TrapChanceOfSpawning => trapChanceOfSpawning;
        public float TrapChanceOfSpawningOutsideVolumes => trapChanceOfSpawningOutsideVolumes;
        public float TrapConditionLoss => trapConditionLoss;
        public Transform TrapCarcassSpawnPoint => trapCarcassSpawnPoint;
        public GameObject TrapDestroyedPrefab => trapDestroyedPrefab;
        public GameObject TrapDestroyedVFX => trapDestroyedVFX;
        public float TrapStealingChance => trapStealingChance;
        public float TrapStealingConditionLoss => trapStealingConditionLoss;
        public List<TrapChance> TrapCarcasses => trapCarcasses;

        public GameObject currentLureObject { get; private set; }
        /// <summary>
        /// Set to -1 when Spawn finds no matching entry; persisted so the same carcass can be
        /// rebuilt on load.
        /// </summary>
        public int CurrentTrapCarcassIndex { get; private set; }
        public TrapState CurrentTrapState  { get; private set; }

        private SurvivorCore CachedSurvivor { get; set; }
        private EquipmentItemRuntime LureSlot { get; set; }
        
        /// <summary>
        /// Persisted as an int, so reordering these values changes what old saves load as.
        /// </summary>
        public enum TrapState
        {
            None,
            Armed,
            Triggered,
        }
        
        protected void OnEnable()
        {
            // Registration is what delivers the minute and hour ticks that drive lure decay,
            // catches and theft.
            EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
        }

        private void OnDisable()
        {
            // The core may already be gone when objects are disabled during teardown, so
            // deregistration only happens while it still exists.
            if (EnvironmentCore.Instance)
            {
                EnvironmentCore.Instance.DeregisterTimeListener(this);
            }
        }

        private void RefreshSlots(bool show)
        {
            // Builds a single slot descriptor, identified as "base", that holds the current lure
            // (or null) and routes slot events back to this trap.
            List<UIInventory.InventoryOutputDescriptor> descriptors = new List<UIInventory.InventoryOutputDescriptor>();

            UIInventory.InventoryOutputDescriptor lureDescriptor = new UIInventory.InventoryOutputDescriptor();
            lureDescriptor.currentInstance.Add(LureSlot);
            lureDescriptor.handler        = this;
            lureDescriptor.identifier     = "base";
            lureDescriptor.label = LocalizationManager.GetString(slotLureLocaleId);
            lureDescriptor.worldPos       = transform.position;
            descriptors.Add(lureDescriptor);

            // Closing the panel ends the interaction through the callback; the other handlers call
            // this with false after each slot change.
            SurvivorEquipmentInstance.ShowBackpackInterface(EquipmentItem.BackpackCategory.Food, descriptors, show, () =>
            {
                InteractionEntity.InteractOver();
            });
        }

        
        public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            base.Initialize(survivorCoreInstance);

            // The cached survivor is what the hourly tick measures distance to.
            CachedSurvivor = survivorCoreInstance;

            RefreshSlots(true);
        }

        public override void Deinitialize()
        {
            base.Deinitialize();
        }

        public override bool IsAllowed(SurvivorCore survivorCoreInstance)
        {
            // A triggered trap refuses interaction until the carcass state changes, on top of
            // whatever the base class forbids.
            return base.IsAllowed(survivorCoreInstance) && CurrentTrapState != TrapState.Triggered;
        }

        public override string GetUnallowedMessage(SurvivorCore survivorCoreInstance)
        {
            // If the base rules would allow it, the refusal can only come from the Triggered
            // state, so the in-use message is shown instead of the base one.
            if (base.IsAllowed(survivorCoreInstance))
            {
                return LocalizationManager.GetString(usedLocaleId);
            }
            else
            {
                return base.GetUnallowedMessage(survivorCoreInstance);
            }
        }

        private void GenerateCarcass(int index)
        {
            // An index of -1 from a failed spawn, or a saved index past the list end, leaves the
            // trap unchanged.
            if (index >= TrapCarcasses.Count || index < 0)
            {
                return;
            }

            TrapChance trapChance = TrapCarcasses[index];
            // Clears the lure or a previous carcass first, so the spawn point only ever holds one
            // object.
            TransformUtil.DestroyAllChildren(trapCarcassSpawnPoint);
            
            currentLureObject = Instantiate(trapChance.trappedAnimalPrefab, TrapCarcassSpawnPoint);
            currentLureObject.transform.localPosition = Vector3.zero;
            currentLureObject.transform.localRotation = Quaternion.identity;
            // The carcass receives OnCreate from here; on load OnGameLoaded then forwards the
            // saved carcass state to it.
            currentLureObject.GetComponentInChildren<HarvestableCarcass>().OnCreate(null);
            
            if (trapChance.trappedAnimalPrefabVisual != null)
            {
                GameObject innerbodyVisual = Instantiate(trapChance.trappedAnimalPrefabVisual, currentLureObject.transform);
                // The optional visual is parented to the carcass at the entry's offset.
                innerbodyVisual.transform.localPosition = trapChance.visualOffset;
                innerbodyVisual.transform.localRotation = Quaternion.identity;
            }
        }
        
        private void ActivateTrap()
        {
            if (CurrentTrapState != TrapState.Armed)
            {
                // Arming needs the condition to stay above zero after one more catch: condition
                // 0.5 with loss 0.2 leaves 0.3 and arms, while 0.15 leaves -0.05, so the trap is
                // destroyed and the lure goes back to the inventory.
                if (TrapCondition - trapConditionLoss > 0.0f)
                {
                    CurrentTrapState = TrapState.Armed;
                }
                else
                {
                    DestroyTrap();
                    SurvivorEquipmentInstance.AddItem(LureSlot, false, false);
                }
            }
        }
        
        private void DestroyTrap()
        {
            // The interaction is ended and the effect spawned only while a survivor is attached to
            // this logic; the destroyed prefab is placed either way.
            if (SurvivorCoreInstance != null)
            {
                InteractionEntity.InteractOver();

                if (TrapDestroyedVFX)
                {
                    Instantiate(TrapDestroyedVFX, transform.position, transform.rotation);
                }
            }

            if (TrapDestroyedPrefab)
            {
                Instantiate(TrapDestroyedPrefab, transform.position, transform.rotation);
            }
            
            Object.Destroy(gameObject);
        }
        
        #region INTERACTIONS

        void IInventorySlotIOHandler.OnSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
        {
            // A lure already in the slot goes back to the inventory before the new one replaces
            // it.
            if (LureSlot != null)
            {
                SurvivorEquipmentInstance.AddItem(LureSlot, false, false);
            }

            LureSlot = itemInstance;
            SurvivorEquipmentInstance.RemoveItem(itemInstance);
            ActivateTrap();

            TransformUtil.DestroyAllChildren(trapCarcassSpawnPoint);
            
            // The lure's first world-space prefab is shown at the spawn point in place of whatever
            // was there.
            currentLureObject = Instantiate(itemInstance.Reference.PrefabWorldspace[0], TrapCarcassSpawnPoint);
            currentLureObject.transform.localPosition = Vector3.zero;
            currentLureObject.transform.localRotation = Quaternion.identity;

            trapDefaultState.SetActive(false);
            trapArmedState.SetActive(true);
            
            RefreshSlots(false);
        }

        bool IInventorySlotIOHandler.AllowSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
        {
            List<EquipmentItem> luresAlowed = new List<EquipmentItem>();
            // Accepts an item only if its reference appears in the allowed baits of at least one
            // carcass entry.
            TrapCarcasses.ForEach(x => luresAlowed.AddRange(x.allowedBaits));
            return luresAlowed.Contains(itemInstance.Reference);
        }

        void IInventorySlotIOHandler.OnSlotOutput(string slotIdentifier)
        {
            // Taking the lure out returns it, disarms the trap and clears the spawn point.
            SurvivorEquipmentInstance.AddItem(LureSlot, false, false);
            LureSlot = null;
            
            trapArmedState.SetActive(false);
            trapDefaultState.SetActive(true);
            CurrentTrapState = TrapState.None;

            TransformUtil.DestroyAllChildren(trapCarcassSpawnPoint);

            RefreshSlots(false);
        }

        void IInventorySlotIOHandler.OnSlotDestroy(string slotIdentifier)
        {
            // Unlike OnSlotOutput, the lure is dropped without being returned to the inventory.
            LureSlot = null;
            CurrentTrapState = TrapState.None;
            
            RefreshSlots(false);
        }
        
        #endregion
        
        #region EVENTS

        [Button]
        public void Spawn()
        {
            // Example: with entries spanning 0 to 0.3 and 0.3 to 1.0, a roll of 0.45 selects the
            // second if the lure is among its baits; at exactly 0.3 the earlier entry wins because
            // Find returns the first match.
            float resultChance = Random.Range(0.0f, 1.0f);
            TrapChance trapChance = TrapCarcasses.Find(x => x.trappedAnimalChance.x <= resultChance && resultChance <= x.trappedAnimalChance.y && x.allowedBaits.Contains(LureSlot.Reference));

            if (trapChance == null)
            {
                CurrentTrapCarcassIndex = -1;
                Debug.LogError("Invalid spawn chance for trap " + transform.name);
                return;
            }

            if (trapChance.willDestroy)
            {
                DestroyTrap();
            }

            // The index is looked up again so it can be saved and used to rebuild the carcass.
            CurrentTrapCarcassIndex = TrapCarcasses.IndexOf(trapChance);
            GenerateCarcass(CurrentTrapCarcassIndex);
            TrapCondition -= TrapConditionLoss;
            CurrentTrapState = TrapState.Triggered;
            // The bait is used up by the catch and is not returned to the inventory.
            LureSlot = null;
            
            trapArmedState.SetActive(false);
            trapDefaultState.SetActive(true);
        }

        public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
        {
            if (CurrentTrapState == TrapState.Triggered)
            {
                if (currentLureObject != null)
                {
                    float stealChance = Random.Range(0.0f, 1.0f);

                    // Theft ravages the carcass found on the root of the spawned object and costs
                    // condition.
                    if (stealChance < TrapStealingChance)
                    {
                        currentLureObject.GetComponent<HarvestableCarcass>().CarcassRavage();
                        TrapCondition -= TrapStealingConditionLoss;

                        if (TrapCondition <= 0.0f)
                        {
                            DestroyTrap();
                        }
                    }
                }
            }
            else if (CurrentTrapState == TrapState.Armed)
            {
                // Any AI volume at the trap's position selects the higher in-volume chance.
                bool onVolume = AIManager.ManagerInstance.EvaluateVolumes(transform.position).Count > 0;
                float chance = onVolume ? TrapChanceOfSpawning : TrapChanceOfSpawningOutsideVolumes;

                float distanceToPlayer = Vector3.Distance(transform.position, CachedSurvivor.transform.position);
                // No catch can happen while the survivor is within 20 units.
                if (distanceToPlayer < 20.0f)
                {
                    chance = 0.0f;
                }
                
                float spawnChance = Random.Range(0.0f, 1.0f);
                // Example: inside a volume with the default 0.4, a roll of 0.35 triggers Spawn and
                // 0.5 does not.
                if (spawnChance < chance)
                {
                    Spawn();
                }
            }
        }
        
        public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
            if (LureSlot != null)
            {
                // A baited trap ages its lure by one unit of passive decay every in-game minute,
                // whether or not it is armed.
                LureSlot.AddPassiveDecay(1.0f);
            }
        }

        public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
        {
        }
        #endregion
        
        #region SAVING

        public override void OnGameLoaded()
        {
            base.OnGameLoaded();
            // Taken from the singleton so a loaded trap can run its hourly distance check before
            // anyone interacts with it.
            CachedSurvivor = SurvivorCore.Instance;
            
            // The container key comes from the transform's id, so it must match the key used in
            // OnGameSaving.
            SaveContainer saveContainer = SaveManager.Instance.ReadContainer("trap_" + TransformSaveUtils.GetIdOfTransform(this.transform));

            if (saveContainer != null)
            {
                TrapCondition = saveContainer.GetEntry<float>("tcon");
                CurrentTrapState = (TrapState)saveContainer.GetEntry<int>("ts");
                CurrentTrapCarcassIndex = saveContainer.GetEntry<int>("tc");

                EquipmentItemRuntime.Saveable lureSave = saveContainer.GetEntry<EquipmentItemRuntime.Saveable>("lure");
                if (lureSave != null)
                {
                    // The lure is rebuilt by looking its id up in the item database; an unknown id
                    // leaves the slot as it was.
                    EquipmentItem lureReference = SurvivorEquipment.Instance.ItemDatabase.Items.Find(x => x.Id == lureSave.referenceId);

                    if (lureReference != null)
                    {
                        LureSlot = new EquipmentItemRuntime(lureReference);
                        LureSlot.SetupFromSave(lureSave, SurvivorEquipment.Instance.ItemDatabase);
                    }
                }
                
                // Only a triggered trap has a carcass to rebuild, from the saved index.
                if (CurrentTrapState == TrapState.Triggered)
                {
                    GenerateCarcass(CurrentTrapCarcassIndex);

                    if (currentLureObject)
                    {
                        ((ISaveable)currentLureObject.GetComponentInChildren<HarvestableCarcass>()).OnGameLoaded();
                    }
                }
            }
        }

        public override void OnGameSaving()
        {
            base.OnGameSaving();
            
            SaveContainer saveContainer = new SaveContainer("trap_" + TransformSaveUtils.GetIdOfTransform(this.transform));
            saveContainer.SetEntry("tcon", TrapCondition);
            saveContainer.SetEntry("ts", (int)CurrentTrapState);
            saveContainer.SetEntry("tc", CurrentTrapCarcassIndex);
            // An empty slot is saved as null, which OnGameLoaded skips when restoring.
            saveContainer.SetEntry("lure", LureSlot != null ? new EquipmentItemRuntime.Saveable(LureSlot) : null);
            SaveManager.Instance.UpdateSave(saveContainer);
        }
        #endregion
    }
}
