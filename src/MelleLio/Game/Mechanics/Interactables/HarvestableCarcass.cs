/*
 * Handles butchering an animal carcass and tracks its condition over in-game hours. When the
 * survivor holds a whitelisted tool, the interaction plays a tool-specific animation and calls
 * Salvage when the animation ends. Without the tool requirement it salvages at once. Salvage adds
 * meat, hide and extra items scaled by the harvesting skill, costs energy, wears the tool and then
 * destroys the carcass. Hourly environment callbacks freeze the carcass after a set number of
 * hours and may ravage it while no player is nearby; the hour count, frozen flag and ravaged flag
 * are saved and restored under a key built from the transform id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Localization;
using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Skills;
using MelleLio.UI.HUD;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MelleLio.Game.Mechanics.Interactables
{
    [HideMonoScript]
    public class HarvestableCarcass : InteractionLogic, IEnvironmentTimeListener, ISaveable
    {
        #region Variables ====================================================================================

        #region Local =========================================================

        /// <summary>
        /// Item given as meat; its count comes from resultingMeatMin/Max plus the meat skill bonus
        /// in Salvage.
        /// </summary>
        [Title("Carcass Settings"), SerializeField, Required] private EquipmentItem resultingMeat;
        [SerializeField] private int resultingMeatMin;
        [SerializeField] private int resultingMeatMax;
        [Space, SerializeField] private EquipmentItemStack resultingHide;
        [SerializeField] private EquipmentItemStack resultingExtra;

        [SerializeField] private AudioSource harvestableAudio;
        [SerializeField] private AudioClip harvestableAudioClip;
        [SerializeField] private List<DialogueClip> harvestingDialogueClips;
        
        /// <summary>
        /// Animator state names; Initialize picks the hatchet one when the held tool's
        /// AnimatorClass is 1 and the knife one for every other class.
        /// </summary>
        [SerializeField, Space] private string onSalvagingAnimationKnife = "a_butcher_knife";
        [SerializeField] private string onSalvagingAnimationHatchet = "a_butcher_hatchet";
        
        /// <summary>
        /// Only read in Salvage for its localized name in the energy notification; the stat change
        /// itself goes through the "energy" key.
        /// </summary>
        [SerializeField] private Stat energyStat;
        [SerializeField] private float energyUsed;
        [SerializeField] private float salvagingAnimationDuration = 1f;

        [Title("Carcass Tool Settings"), SerializeField] private bool salvagingToolsRequired = true;
        [SerializeField, InlineEditor, Required, ShowIf("salvagingToolsRequired")] private EquipmentItemBundle             salvagingToolsWhitelist;
        [SerializeField, InlineEditor, Required, ShowIf("salvagingToolsRequired")] private EquipmentItemDecayOverrideBundle salvagingToolsDecayOverrides;
        [SerializeField, InlineEditor, Required, ShowIf("salvagingToolsRequired")] private string missingItemLocaleId;

        [Title("Carcass Visuals Settings"), SerializeField, Required] private GameObject baseObjectGraphics;
        [SerializeField, Required] private GameObject ravagedObjectGraphics;
        [SerializeField, Required] private GameObject harvestedObjectGraphics;

        [Title("Carcass Skill Settings"), SerializeField, Required] private Skill skillHarvesting;
        [SerializeField, Indent] private string skillEffectorMeats;
        [SerializeField, Indent] private string skillEffectorExtras;

        /// <summary>
        /// Number of counted hours after which OnEnvironmentHourPassed freezes the carcass.
        /// </summary>
        [Title("Carcass State Settings"), SerializeField] private int stateHoursToFreeze = 2;
        /// <summary>
        /// Chance rolled once per hour, from 0 to 1, for ravaging while no player is within range.
        /// </summary>
        [SerializeField] private float statePerHourRavageChance = 0.2f;
        
        #endregion
        
        #region Getter/Setter

        public EquipmentItem ResultingMeat => resultingMeat;
        public int           ResultingMeatSubMin => resultingMeatMin;
        public int           ResultingMeatSubMax => resultingMeatMax;
        public EquipmentItemStack ResultingHide  => resultingHide;
        public EquipmentItemStack ResultingExtra => resultingExtra;

        public bool           SalvagingToolsRequired => salvagingToolsRequired;
        public EquipmentItemBundle SalvagingToolsWhitelist => salvagingToolsWhitelist;
        public EquipmentItemDecayOverrideBundle ToolDecayOverrides => salvagingToolsDecayOverrides;

        public GameObject BaseObjectGraphics    => baseObjectGraphics;
        public GameObject RavagedObjectGraphics => ravagedObjectGraphics;
        public GameObject HarvestedObjectGraphics => harvestedObjectGraphics;
        
        public Skill SkillRef => skillHarvesting;
        
        /// <summary>
        /// Filled on the first minute tick and then kept.
        /// </summary>
        public EnvironmentCore       EnviCoreInstance { get; private set; }
        public AIVolume              ParentVolume     { get; set; }
        public bool                  CarcasIsFrozen   { get; private set; }
        public bool                  CarcasIsRavaged  { get; private set; }
        public EquipmentItemRuntime  CurrentTool      { get; set; }
        /// <summary>
        /// Hours counted since OnCreate or since the saved value was loaded; compared against
        /// StateHoursToFreeze.
        /// </summary>
        public int                   ActualHoursPassed { get; set; }

        public int   StateHoursToFreeze => stateHoursToFreeze;
        public float StatePerHourRavageChance => statePerHourRavageChance;

        #endregion
        
        #endregion

        /// <summary>
        /// Called when an AI volume spawns the carcass; a non-null ParentVolume enables ravaging
        /// and makes Salvage destroy the parent object instead of this one.
        /// </summary>
        public void OnCreate(AIVolume parentVolume)
        {
            ParentVolume = parentVolume;
            
            ActualHoursPassed = 0;
        }
        
        /// <summary>
        /// Registering here means hour and minute callbacks only arrive while the component is
        /// enabled.
        /// </summary>
        protected void OnEnable()
        {
            EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
        }

        private void OnDisable()
        {
            // The Unity object bool check skips deregistration when the environment instance is
            // missing or already destroyed.
            if (EnvironmentCore.Instance)
            {
                EnvironmentCore.Instance.DeregisterTimeListener(this);
            }
        }

        /// <summary>
        /// Starts a harvest. With tools required, it checks the held item again, plays audio,
        /// dialogue and the animation, and leaves Salvage to OnAnimationsOver. Without the
        /// requirement it salvages at once.
        /// </summary>
        public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            base.Initialize(survivorCoreInstance);

            if (SalvagingToolsRequired)
            {
                CurrentTool = SurvivorEquipmentInstance.EquipmentHandheldInstance.ItemInstance;
                // A missing or non-whitelisted tool ends the interaction before any animation or
                // sound starts.
                if (CurrentTool == null || !salvagingToolsWhitelist.Items.Contains(CurrentTool.Reference))
                {
                    InteractionEntity.InteractOver();
                    return;
                }

                // Random.Range with ints excludes the upper bound, so this yields 0 or 1 and a
                // dialogue line plays about half the time.
                if (Random.Range(0, 2) == 1)
                {
                    DialogueClip randomDialogClip = harvestingDialogueClips[Random.Range(0, harvestingDialogueClips.Count)];
                    survivorCoreInstance.SurvivorAudioInstance.DialoguePlay(randomDialogClip);
                }
                
                PlayInteractableAnimation(CurrentTool.Reference.AnimatorClass == 1 ? onSalvagingAnimationHatchet : onSalvagingAnimationKnife, 
                                          6.5f, true);
                harvestableAudio.clip = harvestableAudioClip;
                harvestableAudio.Play();
            }
            else
            {
                // No animation is started on this path, so OnAnimationsOver never calls Salvage a
                // second time.
                Salvage();
            }
        }

        /// <summary>
        /// Passes only when the base check passes and, if tools are required, the held item's
        /// reference equals one whitelist entry.
        /// </summary>
        public override bool IsAllowed(SurvivorCore survivorCoreInstance)
        {
            bool salvagingPass = false;
            if (SalvagingToolsRequired)
            {
                for (int i = 0; i < SalvagingToolsWhitelist.Items.Count; i++)
                {
                    EquipmentItemRuntime handheldEi = survivorCoreInstance.SurvivorEquipmentInstance.EquipmentHandheldInstance.ItemInstance;
                    if (handheldEi != null && handheldEi.Reference == SalvagingToolsWhitelist.Items[i])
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
            // When the base check passes, the refusal can only come from the tool test, so the
            // missing-item text is shown; otherwise the base message is used.
            return base.IsAllowed(survivorCoreInstance) ? LocalizationManager.GetString(missingItemLocaleId) : base.GetUnallowedMessage(survivorCoreInstance);
        }
        
        protected override void OnAnimationsOver()
        {
            base.OnAnimationsOver();
            // Completion of the butchering animation is the point at which items are granted.
            Salvage();
        }
        
        /// <summary>
        /// Grants the rewards, wears the tool, ends the interaction and destroys the carcass
        /// object, so nothing may use this component afterwards.
        /// </summary>
        private void Salvage()
        {
            SurvivorCoreInstance.SurvivorHealthInstance.StatAddValue("energy", energyUsed);
            
            // The energy value is shown as a rounded percentage, e.g. 0.05 becomes 5; a value that
            // rounds to 0 produces no notification.
            int     energyUsedPercent = Mathf.RoundToInt(energyUsed * 100f);
            string  energyNameLocaled = LocalizationManager.GetString(energyStat.NameStringLocaleId);
            if (energyUsedPercent != 0) UIHUDNotificationQueue.Instance.AddNotification(energyUsedPercent + " " + energyNameLocaled, 
                                                                                        "", null);

            // Skill values are rounded to whole items, e.g. a bonus of 1.6 adds 2 meat.
            int effectorFromSkillMeats  = Mathf.RoundToInt(SurvivorSkillsInstance.GetValue(skillHarvesting, skillEffectorMeats));
            int effectorFromSkillExtras = Mathf.RoundToInt(SurvivorSkillsInstance.GetValue(skillHarvesting, skillEffectorExtras));
            
            // The int overload excludes the max, so with min 2, max 5 and a bonus of 1 the count
            // is 3 to 5.
            int resultingMeatCount = Random.Range(ResultingMeatSubMin, ResultingMeatSubMax) + effectorFromSkillMeats;
            SurvivorEquipmentInstance.CreateAndAddItem(ResultingMeat, resultingMeatCount, true);

            // An extra or hide stack with no item reference is skipped; the extra stack also gets
            // the extras skill bonus, the hide stack never does.
            if (ResultingExtra.ItemReference != null)
            {
                int resultingExtraAmount = ResultingExtra.Count + effectorFromSkillExtras;
                SurvivorEquipmentInstance.CreateAndAddItem(ResultingExtra.ItemReference, resultingExtraAmount, true);
            }

            if (ResultingHide.ItemReference != null)
            {
                SurvivorEquipmentInstance.CreateAndAddItem(ResultingHide.ItemReference, ResultingHide.Count, true);
            }

            // Decay and the skill point apply only when a tool was recorded, which happens only on
            // the tool-required path.
            if (CurrentTool != null)
            {
                EquipmentItemDecayOverride overrideDecay = null;
                if (ToolDecayOverrides)
                {
                    overrideDecay = ToolDecayOverrides.GetFor(CurrentTool);
                }
                // A null override, or one with overrideDecayActive false, falls back to the tool's
                // normal active decay; otherwise the fixed decayActive amount is added.
                if (overrideDecay is not { overrideDecayActive: true })
                {
                    SurvivorEquipmentInstance.DecayAddActive(CurrentTool);
                }
                else
                {
                    SurvivorEquipmentInstance.DecayAddFixed(CurrentTool, overrideDecay.decayActive);
                }

                SurvivorSkillsInstance.AddPoints(SkillRef, 1);
            }
            CurrentTool = null;
            
            InteractionEntity.InteractOver();
            InteractionEntity.IsInteractable = false;

            // Carcasses spawned by a volume sit under a parent object, which is destroyed along
            // with this one.
            if (ParentVolume == null)
            {
                Destroy(gameObject);
            }
            else
            {
                Destroy(gameObject.transform.parent.gameObject);
            }
        }

        /// <summary>
        /// Shows only the ravaged mesh; the early return makes repeat calls, such as from a loaded
        /// save, do nothing.
        /// </summary>
        public void CarcassRavage()
        {
            if (CarcasIsRavaged) return;
            if (BaseObjectGraphics != null) BaseObjectGraphics.GetComponent<MeshRenderer>().enabled = false;
            if (RavagedObjectGraphics != null) RavagedObjectGraphics.GetComponent<MeshRenderer>().enabled = true;
            if (HarvestedObjectGraphics != null) HarvestedObjectGraphics.GetComponent<MeshRenderer>().enabled = false;

            CarcasIsRavaged = true;
        }

        public void CarcassFreeze()
        {
            if (CarcasIsFrozen) return;
            CarcasIsFrozen = true;
        }

        /// <summary>
        /// Advances the hour count, freezes once the threshold is reached, and rolls for ravaging
        /// only on volume-spawned carcasses.
        /// </summary>
        public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
        {
            ActualHoursPassed++;
            if (ActualHoursPassed >= StateHoursToFreeze && !CarcasIsFrozen) CarcassFreeze();
            
            if (!CarcasIsRavaged && ParentVolume)
            {
                List<GameObject> playerObjects = new List<GameObject>(GameObject.FindGameObjectsWithTag(ParentVolume.ParentManager.PlayerTag));
                // All returns true on an empty list, so when no object carries the player tag the
                // ravage roll still happens.
                bool lootCot = playerObjects.All(x => Vector3.Distance(x.transform.position, transform.position) > 30f);
                    
                if (lootCot)
                {
                    // With the default 0.2, an unobserved carcass has a one-in-five chance per
                    // hour of being ravaged.
                    if (Random.Range(0f, 1f) < StatePerHourRavageChance)
                    {
                        CarcassRavage();
                    }
                }
            }
        }

        public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
            if (EnviCoreInstance == null) EnviCoreInstance = enviCoreInstance;
        }

        public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
        {
        }

        /// <summary>
        /// Restores the state written by OnGameSaving; when no container exists the fields keep
        /// their current values.
        /// </summary>
        public override void OnGameLoaded()
        {
            base.OnGameLoaded();
            SaveContainer savedCarcass = SaveManager.Instance.ReadContainer("carcass_" + TransformSaveUtils.GetIdOfTransform(transform));
            if (savedCarcass != null)
            {
                ActualHoursPassed  = savedCarcass.GetEntry<int>("hp");
                
                CarcasIsFrozen = savedCarcass.GetEntry<bool>("fr");
                if (CarcasIsFrozen) CarcassFreeze();
                
                // Ravaging goes through CarcassRavage so the mesh visibility matches the loaded
                // flag.
                if (savedCarcass.GetEntry<bool>("r")) CarcassRavage();
            }
        }
        
        public override void OnGameSaving()
        {
            base.OnGameSaving();
            // The key must match the one built in OnGameLoaded; "hp", "fr" and "r" hold hours,
            // frozen and ravaged.
            SaveContainer carcassContainer = new SaveContainer("carcass_" + TransformSaveUtils.GetIdOfTransform(transform));
            carcassContainer.SetEntry("hp", ActualHoursPassed);
            carcassContainer.SetEntry("fr", CarcasIsFrozen);
            carcassContainer.SetEntry("r",  CarcasIsRavaged);
            SaveManager.Instance.UpdateSave(carcassContainer);
        }
    }
}
