/*
 * Handles harvesting a simple object such as a bush. It optionally requires a whitelisted handheld
 * tool, then plays a harvest animation one or more times. After the last play it grants items,
 * costs energy, wears the tool, fires a quest trigger and an event, then removes or hides the
 * object. A saved flag restores the harvested state on load. On a new game without a saved
 * container, the object is randomly removed by a spawn chance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelleLio.Engine.Localization;
using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.UI.HUD;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace MelleLio.Game.Mechanics.Interactables
{
    [HideMonoScript]
    public class HarvestableSimple : InteractionLogic, ISaveable
    {
        #region Variables ====================================================================================

        #region Local =========================================================

        /// <summary>
        /// Every stack here is added in full on each harvest, with no skill scaling.
        /// </summary>
        [Title("Salvageable Settings"), SerializeField] private List<EquipmentItemStack> resultingItems;
        /// <summary>
        /// When set, Salvage also initializes each child Pickable with the harvesting survivor.
        /// </summary>
        [SerializeField] private bool  pickChildObjectsOnSalvage = false;
        [SerializeField] private Stat  energyStat;
        [SerializeField]                   private float energyUsed;
        
        [SerializeField, Space] private string onSalvageAnimation       = "a_harvest";
        /// <summary>
        /// Total number of animation plays before Salvage runs; further plays alternate between the
        /// first and second animation.
        /// </summary>
        [SerializeField, MinValue(1)] private int    onSalvageAnimationLoop = 1;
        [SerializeField, HideIf("onSalvageAnimationLoop", 1), Indent] private string onSalvageAnimationSecond = "a_harvest";
        
        [SerializeField, InlineEditor, Required, ShowIf("salvagingToolsRequired")] private EquipmentItemBundle             salvagingToolsWhitelist;
        [SerializeField, InlineEditor, Required, ShowIf("salvagingToolsRequired")] private EquipmentItemDecayOverrideBundle salvagingDecayOverrides;
        [SerializeField, ShowIf("salvagingToolsRequired")] private string missingItemLocaleId;

        [Header("Salvageable Visuals Settings"), SerializeField] private bool destroyOnSalvage = false;
        [SerializeField, Required, HideIf("destroyOnSalvage")] private GameObject baseObjectGraphics;

        [SerializeField, HideIf("destroyOnSalvage")] private GameObject harvestedObjectGraphics;
        [SerializeField] private ParticleSystem harvestedParticles;

        [SerializeField] private AudioSource harvestableAudio;
        [SerializeField] private AudioClip harvestableAudioClip;
        [SerializeField] private float       harvestedParticlesDelay;
        [SerializeField] private string                   onHarvestQuestTrigger;
        [SerializeField] private UnityEvent               onHarvestedEvent;

        [Header("Salvageable Tool Settings"), SerializeField] private bool salvagingToolsRequired = true;
        /// <summary>
        /// Chance, from 0 to 1, that the object stays present on a new game with no saved
        /// container; 1 keeps it always.
        /// </summary>
        [SerializeField, Range(0, 1)] private float newGameSpawningChance = 1f;
        
        #endregion
        
        #region Getter/Setter

        public List<EquipmentItemStack> ResultingItems => resultingItems;

        public bool                     ToolRequired  => salvagingToolsRequired;
        public EquipmentItemBundle      ToolWhitelist => salvagingToolsWhitelist;
        public EquipmentItemDecayOverrideBundle ToolDecayOverrides => salvagingDecayOverrides;

        public GameObject BaseObjectGraphics      => baseObjectGraphics;
        public GameObject HarvestedObjectGraphics => harvestedObjectGraphics;

        /// <summary>
        /// Tool held when the harvest started; cleared after Salvage so decay applies once.
        /// </summary>
        public EquipmentItemRuntime CurrentTool { get; set; }

        /// <summary>
        /// Plays finished in the current harvest; reset in Initialize and counted in
        /// OnAnimationsOver.
        /// </summary>
        public int CurrentSalvageAnimationPlays { get; private set; }
        /// <summary>
        /// Instanced rendering prefab that stands for this object; DestroyObject removes it from
        /// its GPU Instancer handler.
        /// </summary>
        public GameObject GPUIPrefab { get; set; }
        #endregion

        #endregion
        
        /// <summary>
        /// Validates the tool, locks the object against new interactions, and starts the first
        /// animation, delayed particles and audio.
        /// </summary>
        public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            base.Initialize(survivorCoreInstance, parentLogic);

            if (ToolRequired)
            {
                CurrentTool = SurvivorEquipmentInstance.EquipmentHandheldInstance.ItemInstance;
                // A missing or non-whitelisted tool ends the interaction before the object is
                // locked.
                if (CurrentTool == null || !salvagingToolsWhitelist.Items.Contains(CurrentTool.Reference))
                {
                    InteractionEntity.InteractOver();
                    return;
                }
            }

            // Set before the animation so the object cannot be started again mid-harvest.
            InteractionEntity.IsInteractable = false;

            CurrentSalvageAnimationPlays = 0;
            
            PlayInteractableAnimation(onSalvageAnimation);
            StartCoroutine(ParticleDelayed());
            harvestableAudio.clip = harvestableAudioClip;
            harvestableAudio.Play();
        }

        /// <summary>
        /// Passes when the base check passes and, if a tool is required, the held item's reference
        /// matches a whitelist entry.
        /// </summary>
        public override bool IsAllowed(SurvivorCore survivorCoreInstance)
        {
            bool salvagingPass = false;
            if (ToolRequired)
            {
                for (int i = 0; i < ToolWhitelist.Items.Count; i++)
                {
                    EquipmentItemRuntime handheldEi = survivorCoreInstance.SurvivorEquipmentInstance.EquipmentHandheldInstance.ItemInstance;
                    if (handheldEi != null && handheldEi.Reference == salvagingToolsWhitelist.Items[i])
                    {
                        salvagingPass = true;
                        break;
                    }
                }
            }
            else
            {
                salvagingPass = true;
            }
            
            return base.IsAllowed(survivorCoreInstance) && salvagingPass;
        }

        public override string GetUnallowedMessage(SurvivorCore survivorCoreInstance)
        {
            // A passing base check means the tool was the reason for refusal, so the missing-item
            // text is shown.
            return base.IsAllowed(survivorCoreInstance) ? LocalizationManager.GetString(missingItemLocaleId) : base.GetUnallowedMessage(survivorCoreInstance);
        }
        
        /// <summary>
        /// Counts each finished play and either starts the next one or completes the harvest.
        /// </summary>
        protected override void OnAnimationsOver()
        {
            base.OnAnimationsOver();
            
            CurrentSalvageAnimationPlays++;

            if (CurrentSalvageAnimationPlays < onSalvageAnimationLoop)
            {
                // Even counts use the first animation and odd counts the second; with a loop of 3
                // the plays are first, second, first, and Salvage runs after the third.
                PlayInteractableAnimation(CurrentSalvageAnimationPlays % 2 == 0 ? onSalvageAnimation : onSalvageAnimationSecond);
                harvestableAudio.clip = harvestableAudioClip;
                harvestableAudio.Play();
            }
            else
            {
                Salvage();
                DestroyObject();
            }
        }

        /// <summary>
        /// Applies energy cost and notification, grants every resulting stack, and picks child
        /// pickables when configured. It then wears the tool, reports the quest trigger and invokes
        /// the harvested event.
        /// </summary>
        private void Salvage()
        {
            SurvivorCoreInstance.SurvivorHealthInstance.StatAddValue("energy", energyUsed);
            
            int     energyUsedPercent = Mathf.RoundToInt(energyUsed * 100f);
            string  energyNameLocaled = LocalizationManager.GetString(energyStat.NameStringLocaleId);
            // e.g. 0.1 energy is shown as 10; a value that rounds to 0 gives no notification.
            if (energyUsedPercent != 0) UIHUDNotificationQueue.Instance.AddNotification(energyUsedPercent + " " + energyNameLocaled, 
                                                                                        "", null);
            
            foreach (EquipmentItemStack eis in ResultingItems)
            {
                SurvivorEquipmentInstance.CreateAndAddItem(eis.ItemReference, eis.Count, true);
            }

            
            //If child items needed
            if (pickChildObjectsOnSalvage)
            {
                Pickable[] allChildPickables = GetComponentsInChildren<Pickable>();
                foreach (Pickable p in allChildPickables) p.Initialize(SurvivorCoreInstance);
            }

            if (CurrentTool != null)
            {
                EquipmentItemDecayOverride overrideDecay = null;
                if (ToolDecayOverrides)
                {
                    overrideDecay = ToolDecayOverrides.GetFor(CurrentTool);
                }
                // A null override, or one not marked active, uses the tool's normal decay;
                // otherwise the fixed decayActive amount is added.
                if (overrideDecay is not { overrideDecayActive: true })
                {
                    SurvivorEquipmentInstance.DecayAddActive(CurrentTool);
                }
                else
                {
                    SurvivorEquipmentInstance.DecayAddFixed(CurrentTool, overrideDecay.decayActive);
                }
            }
            
            
            QuestManager.Instance.OnObjectiveCustomTriggerTracked(onHarvestQuestTrigger);
            
            CurrentTool = null;
            
            onHarvestedEvent.Invoke();
        }

        /// <summary>
        /// Used both after harvesting and on load. It interacts with every child pickable, ends and
        /// locks the interaction, and hides this object or its instanced prefab.
        /// </summary>
        private void DestroyObject()
        {
            Pickable[] allChildPickables = GetComponentsInChildren<Pickable>();
            foreach (Pickable p in allChildPickables) p.InteractionEntity.Interact(SurvivorCoreInstance);

            InteractionEntity.InteractOver();
            InteractionEntity.IsInteractable = false;

            // The object is deactivated only when there is no instanced prefab; otherwise the
            // instance is the visible part, so the instance is removed and hidden instead.
            gameObject.SetActive(GPUIPrefab != null);
            if (GPUIPrefab != null)
            {
                // Exceptions from the instancer are only logged, so the prefab object is still
                // deactivated and the reference cleared.
                try
                {
                    GPUInstancer.GPUInstancerPrefab prefab = GPUIPrefab.GetComponent<GPUInstancer.GPUInstancerPrefab>();
                    GPUInstancer.GPUInstancerHandler handler = prefab.GetComponentInParent<GPUInstancer.GPUInstancerHandler>();
                    if (handler != null) handler.RemovePrefab(prefab, false);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                GPUIPrefab.gameObject.SetActive(false);
                GPUIPrefab = null;
            }
            
        }

        /// <summary>
        /// Waits harvestedParticlesDelay seconds after the harvest starts before playing the
        /// particles.
        /// </summary>
        private IEnumerator ParticleDelayed()
        {
            yield return new WaitForSeconds(harvestedParticlesDelay);
            if (harvestedParticles != null) harvestedParticles.Play();
        }
        
        public override void OnGameSaving()
        {
            base.OnGameSaving();
            SaveContainer bush = new SaveContainer("hs_" + TransformSaveUtils.GetIdOfTransform(transform));
            // "s" stores whether the object is harvested, taken as not interactable.
            bush.SetEntry("s",  !InteractionEntity.IsInteractable);
            
            SaveManager.Instance.UpdateSave(bush);
        }

        /// <summary>
        /// A saved harvested flag removes the object again; without a container, the spawn chance
        /// decides.
        /// </summary>
        public override void OnGameLoaded()
        {
            base.OnGameLoaded();
            //Harvestable Simple state
            SaveContainer bush = SaveManager.Instance.ReadContainer("hs_" + TransformSaveUtils.GetIdOfTransform(transform));
            if (bush != null)
            {
                if (bush.GetEntry<bool>("s")) DestroyObject();
            }
            else
            {
                // Random.Range with floats can return 1, so a chance of 1 never removes the
                // object; with 0.7 about 30 percent are removed.
                if (Random.Range(0f, 1f) > newGameSpawningChance) DestroyObject();
            }
        }
    }
}
