/*
 * Runs a campfire that the survivor lights by dropping tinder and then a starter into inventory
 * slots. A lit fire burns down one unit per environment minute, can be refuelled or put out with
 * water, and returns to idle while lighting counts remain. Once the counts run out it becomes
 * burned out, and it is destroyed when its cooking spots are empty. Lighting the fire adds heat to
 * the temperature volumes around it and turns on the damage and stat-restore volumes; putting it
 * out reverses both. Burning state, remaining lights and remaining time are saved per transform
 * and restored on load.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using MelleLio.Audio;
using MelleLio.Engine;
using MelleLio.Engine.Localization;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Saves;
using static MelleLio.UI.Character.UIInventory;
using MelleLio.Game.Difficulty;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Interaction;

/// <summary>
/// Fire interactable logic.
/// Handling burning status, temperature volume entries, damage volumes, saving & loading logic, equipment input & output.
/// </summary>
namespace MelleLio.Game.Mechanics.Interactables
{
    [HideMonoScript]
    public class Fire : InteractionLogic, IEnvironmentTimeListener, ISaveable, IInventorySlotIOHandler
    {
        [Title("Fire settings")] 
        [SerializeField] private float burningTime;
        [SerializeField, Space]
        private GameObject fireIdleVisuals;
        [SerializeField]
        private GameObject fireBurningVisuals;
        /// <summary>
        /// Optional prefab spawned at the fire's position, rotation and scale when it becomes
        /// burned out.
        /// </summary>
        [SerializeField]
        private GameObject burnedYield;
        [SerializeField, Space]
        public List<DialogueClip> startingDialogueClips;
        [SerializeField]
        public List<DialogueClip> successDialogueClips;
        [SerializeField]
        public List<DialogueClip> failureDialogueClips;

        [Header("Components")]
        [SerializeField, Required]
        private List<ParticleSystem> lightParticleInstance;
        [SerializeField, Required]
        private EnvironmentTempVolume tempVolumeInstance;
        [SerializeField, Required] 
        private Light lightInstance;
        [SerializeField, Required]
        private AudioInstance fireAudioInstance;
        [SerializeField, Required]
        private SurvivorDamageVolume fireDamageVolume;
        [SerializeField]
        private List<SurvivorStatsRestoreVolume> statRestoreVolume;

        [Header("Burn Out & Visuals Settings")] 
        [SerializeField]
        private bool hasBurningCount = true;
        [SerializeField, ShowIf("hasBurningCount", true), Indent(1)]
        private int burningCount = 2;

        [Header("Fire Item White Lists")]
        [SerializeField, Required]
        private List<FireStarter> fireStarters;
        [SerializeField, Required]
        private List<EquipmentItem> fireTinders;
        [SerializeField, Required]
        private List<EquipmentItem> fireFuels;

        [Header("Skill settings")]
        [SerializeField]
        private Survivor.Skills.Skill skillFirestarting;
        [SerializeField, Indent(1)] 
        private string skillEffectorWear;
        [SerializeField, Indent(1)]
        private string skillEffectorStamina;
        
        [Header("Runtime settings")] 
        [SerializeField]
        private float temperatureRisingSpeed;
        [SerializeField]
        private float temperatureDecayingSpeed;
        /// <summary>
        /// Weather profiles checked each burning minute against the current weather condition.
        /// </summary>
        [SerializeField]
        private List<EnvironmentWeatherConditionProfile> fireStoppingConditions;

        [Header("Fire Difficulty Settings")]
        [SerializeField]
        private string difficultyPropInstantHeat;
        [SerializeField]
        private string trackingOnFireLit;
        [SerializeField]
        private string questOnFireLit;

        [Header("Slot Localization")] 
        public string slotFuelLocaleId = "Fuel";
        public string slotTinderLocaleId = "Tinder";
        public string slotStarterLocaleId = "Starter";

        /// <summary>
        /// SmoothDamp velocity shared by the rising and decaying branches of Update.
        /// </summary>
        private float tempVelocity = 0f;
        public FireState State { get; private set; }
        public int FireStartsLeft { get; private set; }
        public float FireTimeLeft { get; private set; }

        /// <summary>
        /// Items currently held in the starter and tinder slots. They are returned to the inventory
        /// on Deinitialize, on output, or when swapped.
        /// </summary>
        private EquipmentItemRuntime RequirementStarter { get; set; }
        private EquipmentItemRuntime RequirementTinder { get; set; }

        private EnvironmentModuleTemperature EnviTempControllerInstance { get; set; }
        private List<EnvironmentTempVolume> EnviTempVolumes { get; set; }
        /// <summary>
        /// Kept so the minute tick can update the fuel slot's progress bar without rebuilding the
        /// slots.
        /// </summary>
        private InventoryOutputDescriptor CurrentUIFuelDescriptor { get; set; }

        /// <summary>
        /// Decided in StartFire and read when the animations finish, which may happen later.
        /// </summary>
        private bool StartingWillSucceed { get; set; }
        private bool StartingWillPlayDialogue { get; set; }

        /// <summary>
        /// Resets light, particles and audio to the unlit look and refills the lighting count. It
        /// does not reset State, so saved or live state still decides the visuals.
        /// </summary>
        protected void OnEnable()
        {
            if (EnviTempControllerInstance == null)
            {
                EnviTempControllerInstance = EnvironmentModuleTemperature.Instance;
            }

            lightInstance.enabled = false;
            lightParticleInstance.ForEach(x => x.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear));
            fireAudioInstance.Stop();

            FireStartsLeft = hasBurningCount ? burningCount : int.MaxValue;

            // Heat starts at zero weight and rises over time through Update, even if the fire is
            // already burning.
            tempVolumeInstance.ActualWeight = 0;
            tempVolumeInstance.ParentInstance = this;

            RefreshVisuals();

            EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
        }

        private void OnDisable()
        {
            if (EnvironmentCore.Instance)
            {
                EnvironmentCore.Instance.DeregisterTimeListener(this);
            }
        }

        /// <summary>
        /// Eases the heat weight each frame. SmoothDamp with a smooth time of 1 second approaches
        /// the target smoothly, and the configured speeds limit the change.
        /// </summary>
        private void Update()
        {
            if (State == FireState.BURNING)
            {
                tempVolumeInstance.ActualWeight = Mathf.SmoothDamp(tempVolumeInstance.ActualWeight, 1, ref tempVelocity, 1, temperatureRisingSpeed, Time.deltaTime);
            }
            else
            {
                tempVolumeInstance.ActualWeight = Mathf.SmoothDamp(tempVolumeInstance.ActualWeight, 0, ref tempVelocity, 1, temperatureDecayingSpeed, Time.deltaTime);
            }

            if (SurvivorCoreInstance != null)
            {
                // A small stamina drain while a survivor uses the fire: 0.0001 per second, about
                // 0.006 per minute.
                SurvivorCoreInstance.SurvivorHealthInstance.StatAddValue("stamina", -0.0001f * Time.deltaTime, false);
            }

            // A burned-out fire removes itself once every child cooking spot is empty. With no
            // cooking spots, empty stays true and it is destroyed on the next frame.
            if (State == FireState.BURNED_OUT)
            {
                var targets = GetComponentsInChildren<CookingSpot>();
                var empty = true;
                foreach (var target in targets)
                {
                    if (!target.IsEmpty) empty = false;
                }

                if (empty)
                {
                    // Closes the interaction and backpack UI first, so the survivor is not left in
                    // an interaction with a destroyed object.
                    if (SurvivorCoreInstance)
                    {
                        InteractionEntity.InteractOver();
                        SurvivorEquipmentInstance.HideBackpackInterface();
                    }

                    Destroy(gameObject);
                }
            }
        }

        /// <summary>
        /// Builds the slot list for the current state: one fuel slot when burning, or a tinder slot
        /// when idle plus a starter slot once tinder is placed. Cooking spot slots are appended in
        /// every state. The result is sent to the backpack UI, which calls InteractOver when
        /// closed.
        /// </summary>
        public void RefreshSlots(bool show, EquipmentItem.BackpackCategory category)
        {
            var holderSet = new List<InventoryOutputDescriptor>();
            // None is not a usable tab, so it falls back to Craft.
            if (category == EquipmentItem.BackpackCategory.None)
                category = EquipmentItem.BackpackCategory.Craft;

            if (State == FireState.BURNING)
            {
                var fuelHolder = new InventoryOutputDescriptor()
                {
                    handler = this,
                    identifier = "fuel",
                    label = LocalizationManager.GetString(slotFuelLocaleId),
                    progressor = (FireTimeLeft / burningTime),
                    worldPos = InteractionCameraTarget.position,
                    dragLocked = false
                };
                CurrentUIFuelDescriptor = fuelHolder;

                holderSet.Add(fuelHolder);
            }
            else if (State == FireState.IDLE)
            {
                var tinderHolder = new InventoryOutputDescriptor();
                tinderHolder.currentInstance.Add(RequirementTinder);
                tinderHolder.handler = this;
                tinderHolder.identifier = "tinder";
                tinderHolder.label = LocalizationManager.GetString(slotTinderLocaleId);
                tinderHolder.worldPos = InteractionCameraTarget.position;
                tinderHolder.dragLocked = false;
                holderSet.Add(tinderHolder);

                // The starter slot appears only after tinder is in place, which enforces tinder
                // before starter.
                if (RequirementTinder != null)
                {
                    var starterHolder = new InventoryOutputDescriptor();
                    starterHolder.currentInstance.Add(RequirementStarter);
                    starterHolder.handler = this;
                    starterHolder.identifier = "starter";
                    starterHolder.label = LocalizationManager.GetString(slotStarterLocaleId);
                    starterHolder.dragLocked = false;
                    holderSet.Add(starterHolder);

                    // Places the starter slot 0.1 viewport units above the tinder slot by
                    // converting to viewport space, shifting y, and converting back.
                    var point = SurvivorCoreInstance.CameraInstance.WorldToViewportPoint(InteractionCameraTarget.position);
                    point = new Vector3(point.x, point.y + 0.1f, point.z);
                    starterHolder.worldPos = SurvivorCoreInstance.CameraInstance.ViewportToWorldPoint(point);
                }
            }

            var spots = GetComponentsInChildren<CookingSpot>();
            for (int i = 0; i < spots.Length; i++)
            {
                var target = spots[i];
                holderSet.AddRange(target.GetSlots());
            }

            SurvivorEquipmentInstance.ShowBackpackInterface(
                category, 
                holderSet, 
                show, 
                new UnityAction(() => {
                    InteractionEntity.InteractOver();
                }));
        }

        /// <summary>
        /// Initializes the cooking spots with the survivor before building the slots, because
        /// RefreshSlots reads their slots.
        /// </summary>
        public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            base.Initialize(survivorCoreInstance);

            foreach (CookingSpot spot in GetComponentsInChildren<CookingSpot>())
            {
                spot.Initialize(survivorCoreInstance);
            }

            RefreshSlots(true, EquipmentItem.BackpackCategory.Craft);
        }

        /// <summary>
        /// Gives any starter or tinder still sitting in the slots back to the inventory before
        /// clearing them, so leaving the fire does not lose them.
        /// </summary>
        public override void Deinitialize()
        {
            if (RequirementStarter != null)
            {
                SurvivorEquipmentInstance.AddItem(RequirementStarter, false, false);
            }
            if (RequirementTinder != null)
            {
                SurvivorEquipmentInstance.AddItem(RequirementTinder, false, false);
            }

            RequirementStarter = null;
            RequirementTinder = null;

            foreach (CookingSpot spot in GetComponentsInChildren<CookingSpot>())
            {
                spot.Deinitialize();
            }
            base.Deinitialize();
        }

        /// <summary>
        /// Called after the lighting animation, or directly from StartFire when the starter has no
        /// animation. It clears the handheld override, plays a result clip, then lights the fire or
        /// ends the interaction.
        /// </summary>
        protected override void OnAnimationsOver()
        {
            base.OnAnimationsOver();
            SurvivorEquipmentInstance.HandheldOverrideReset();
            SurvivorEquipmentInstance.ToggleOverrideGraphics(string.Empty);

            if (StartingWillSucceed)
            {
                if (StartingWillPlayDialogue && successDialogueClips.Count > 0)
                {
                    var clip = successDialogueClips[UnityEngine.Random.Range(0, successDialogueClips.Count)];
                    SurvivorCoreInstance.SurvivorAudioInstance.DialoguePlay(clip, false);
                }

                // OnFireWasLit ends the interaction itself, so only the failure branch calls
                // InteractOver here.
                OnFireWasLit();
            }
            else
            {
                if (StartingWillPlayDialogue && failureDialogueClips.Count > 0)
                {
                    var clip = failureDialogueClips[UnityEngine.Random.Range(0, failureDialogueClips.Count)];
                    SurvivorCoreInstance.SurvivorAudioInstance.DialoguePlay(clip, false);
                }

                InteractionEntity.InteractOver();
            }

            // Cleared so a later animation end does not relight the fire.
            StartingWillSucceed = false;
        }

        /// <summary>
        /// Starts lighting from the starter slot. It plays the starter's animation and sound, hides
        /// the UI, applies wear and stamina, and decides success. It clears both requirements
        /// before any immediate OnAnimationsOver call.
        /// </summary>
        public void StartFire()
        {
            var starter = fireStarters.Find(x => x.targetItem == RequirementStarter.Reference);

            if (starter != null)
            {
                if (!starter.targetAnimation.Equals(string.Empty))
                {
                    PlayInteractableAnimation(starter.targetAnimation, starter.targetAnimationDuration, true);
                }
                if (starter.targetAudio != null)
                {
                    PlayInteractableSound(starter.targetAudio, starter.targetAudioDelay);
                }
            }

            SurvivorEquipmentInstance.HandheldOverrideStart("firestarting");
            SurvivorEquipmentInstance.ToggleOverrideGraphics(RequirementStarter.ReferenceId);
            MelleLio.UI.Character.UIInventory.instance.SetInteractableListener(null);
            SurvivorEquipmentInstance.HideBackpackInterface();

            // Random.Range with ints excludes the upper bound, giving 0, 1 or 2, so struggle
            // dialogue plays about one time in three.
            StartingWillPlayDialogue = starter.useStruggleDialogue && UnityEngine.Random.Range(0, 3) == 1;
            if (StartingWillPlayDialogue && startingDialogueClips.Count > 0)
            {
                var clip = startingDialogueClips[UnityEngine.Random.Range(0, startingDialogueClips.Count)];
                SurvivorCoreInstance.SurvivorAudioInstance.DialoguePlay(clip, false);
            }

            // Wear from the firestarting skill is added as decay. The starter goes back to the
            // inventory only if that decay has not broken it.
            var decayInfluence = SurvivorSkillsInstance.GetValue(skillFirestarting, skillEffectorWear);
            RequirementStarter.AddActiveDecay(decayInfluence);
            if (!RequirementStarter.ActualDecayBroken)
            {
                SurvivorEquipmentInstance.AddItem(RequirementStarter, false, false);
            }

            // The starter's stamina value is scaled by the skill's stamina effector and applied.
            // The matched starter's staminaUsed is then subtracted.
            var staminaIncrease = RequirementStarter.Reference.FireStartingStamina;
            staminaIncrease *= SurvivorSkillsInstance.GetValue(skillFirestarting, skillEffectorStamina);
            SurvivorCore.InstanceHealthModule.StatAddValue("stamina", staminaIncrease, false);

            StartingWillSucceed = GetStartingSuccess(starter);
            SurvivorCoreInstance.SurvivorHealthInstance.StatAddValue("stamina", - starter.staminaUsed, false);

            RequirementStarter = null;
            // On failure the tinder goes back to the inventory. On success it is cleared without
            // being returned, so it is used up.
            if (!StartingWillSucceed)
            {
                SurvivorEquipmentInstance.AddItem(RequirementTinder, false, false);
            }
            RequirementTinder = null;

            if (starter != null && starter.targetAnimation.Equals(string.Empty))
            {
                OnAnimationsOver();
            }
        }

        /// <summary>
        /// Returns true for any starter, so StartFire always marks the attempt as succeeding.
        /// </summary>
        private bool GetStartingSuccess(FireStarter starter)
        {
            return true;
        }

        private void RefreshVisuals()
        {
            if (fireIdleVisuals)
            {
                fireIdleVisuals.SetActive(State == FireState.IDLE);
            }
            if (fireBurningVisuals)
            {
                fireBurningVisuals.SetActive(State == FireState.BURNING);
            }
        }

        /// <summary>
        /// Switches to BURNING with a full burn and uses up one lighting. It turns on the damage
        /// and restore volumes and the light effects. It awards a skill point and stats when a
        /// survivor is present, then registers as a heater.
        /// </summary>
        private void OnFireWasLit()
        {
            State = FireState.BURNING;
            FireTimeLeft = burningTime;
            FireStartsLeft--;

            fireDamageVolume.IsActive = true;
            statRestoreVolume.ForEach(x => x.IsActive = true);

            // Resets the damage volume's world rotation to identity.
            fireDamageVolume.transform.rotation = Quaternion.identity;
            lightInstance.enabled = true;
            lightParticleInstance.ForEach(x => x.Play(true));
            fireAudioInstance.Play(true);

            RefreshVisuals();

            if (SurvivorCoreInstance)
            {
                SurvivorSkillsInstance.AddPoints(skillFirestarting, 1);
                SessionManager.Instance.StatsAddValue(trackingOnFireLit, 1);
                InteractionEntity.InteractOver();
                QuestManager.Instance.OnObjectiveCustomTriggerTracked("firestarted");
            }

            // The evaluated volumes are cached so that extinguishing deregisters the same set,
            // even if position-based evaluation would give different ones later.
            EnviTempVolumes = EnviTempControllerInstance.EvaluateVolumes(transform.position);
            EnviTempVolumes.ForEach(delegate (EnvironmentTempVolume x)
            {
                x.OnRegisterHeater(
                    this,
                    DifficultySystem.Instance.GetDifficultyProperty(difficultyPropInstantHeat) > 0.1f
                );
            });
        }

        /// <summary>
        /// Lights the fire without items or animation, as used when loading a burning fire.
        /// </summary>
        public void ForceLightup()
        {
            OnFireWasLit();
            RefreshVisuals();
        }

        /// <summary>
        /// Stops burning and picks IDLE or BURNED_OUT from the lighting count. With noBurnCounter,
        /// used for water, the count is refunded first. For example, with burningCount 2: lighting
        /// gives 1, and water refunds it to 2. Burning out instead leaves 1 and IDLE, and the next
        /// lighting reaches 0 and BURNED_OUT.
        /// </summary>
        private void OnFireWasExtinguished(bool noBurnCounter = false)
        {
            if (noBurnCounter)
            {
                FireStartsLeft++;
            }
            State = FireStartsLeft > 0 ? FireState.IDLE : FireState.BURNED_OUT;

            fireDamageVolume.IsActive = false;
            statRestoreVolume.ForEach(x => x.IsActive = false);

            lightInstance.enabled = false;
            lightParticleInstance.ForEach(x => x.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear));
            fireAudioInstance.Stop();

            RefreshVisuals();

            EnviTempVolumes.ForEach(x => x.OnDeregisterHeater(this));

            if(SurvivorCoreInstance != null)
            {
                // Reopens the slots on the Food tab, since only cooking spot slots may be left to
                // use.
                RefreshSlots(true, EquipmentItem.BackpackCategory.Food);
            }

            if(State == FireState.BURNED_OUT && burnedYield)
            {
                var yieldInstance = Instantiate(burnedYield);
                yieldInstance.transform.position = transform.position;
                yieldInstance.transform.rotation = transform.rotation;
                yieldInstance.transform.localScale = transform.localScale;
            }
        }

        /// <summary>
        /// Cooking spots are ticked every minute in every state. Only a burning fire loses time and
        /// updates the fuel progress.
        /// </summary>
        void IEnvironmentTimeListener.OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
            foreach (var spot in GetComponentsInChildren<CookingSpot>())
            {
                ((IEnvironmentTimeListener)spot).OnEnvironmentMinutePassed(enviCoreInstance);
            }

            if (State != FireState.BURNING) return;

            FireTimeLeft -= 1;
            if (CurrentUIFuelDescriptor != null)
            {
                CurrentUIFuelDescriptor.progressor = (FireTimeLeft / burningTime);
            }

            // The fire goes out once the remaining time reaches zero or below. For example, 60
            // minutes of burn runs out on the 60th tick.
            if (FireTimeLeft <= 0)
            {
                OnFireWasExtinguished();
            }

            if (
                fireStoppingConditions.Contains(
                    EnvironmentModuleWeather.Instance.CurrentWeatherCondition
                )
            )
            {
                UnityEngine.Random.Range(0.0f, 1.0f);
            }
        }

        void IEnvironmentTimeListener.OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
        {

        }

        void IEnvironmentTimeListener.OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
        {

        }

        /// <summary>
        /// Handles items dropped into slots. Starter and tinder swaps return the previous item
        /// first. A starter immediately triggers StartFire. Fuel adds burn time, and water puts the
        /// fire out.
        /// </summary>
        void IInventorySlotIOHandler.OnSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
        {
            if(slotIdentifier == "starter")
            {
                if (RequirementStarter != null)
                {
                    SurvivorEquipmentInstance.AddItem(RequirementStarter, false, false);
                }

                RequirementStarter = itemInstance;
                SurvivorEquipmentInstance.RemoveItem(itemInstance);

                StartFire();
            }
            else if(slotIdentifier == "tinder")
            {
                if (RequirementTinder != null) 
                {
                    SurvivorEquipmentInstance.AddItem(RequirementTinder, false, false);
                }

                RequirementTinder = itemInstance;
                SurvivorEquipmentInstance.RemoveItem(itemInstance);
            }
            else if(slotIdentifier == "fuel") 
            {
                SurvivorEquipmentInstance.RemoveItem(itemInstance);

                // Fuel adds a fraction of a full burn, clamped to [0, burningTime]. For example,
                // burningTime 60 and BurningTimeRestored 0.25 add 15 minutes, and 50 + 15 is
                // capped at 60.
                FireTimeLeft += burningTime * itemInstance.Reference.BurningTimeRestored;
                FireTimeLeft = Mathf.Clamp(FireTimeLeft, 0, burningTime);

                // Water returns its container to the inventory and puts the fire out with a
                // lighting refund.
                if (itemInstance.ReferenceId == "water")
                {
                    SurvivorEquipmentInstance.AddItem(itemInstance.containerItem, true, false);
                    OnFireWasExtinguished(true);
                }
            }

            // Refreshes without reopening, on the tab of the item just used.
            RefreshSlots(false, itemInstance.Reference.backpackDisplayCategory);
        }

        /// <summary>
        /// Decides which items each slot accepts. Unknown slot identifiers reject all items.
        /// </summary>
        bool IInventorySlotIOHandler.AllowSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
        {
            if(slotIdentifier == "starter")
            {
                // Rejects the item already held, so dropping the same starter back in does
                // nothing.
                return fireStarters.Find(x => x.targetItem == itemInstance.Reference) != null && RequirementStarter != itemInstance;
            }
            else if(slotIdentifier == "tinder")
            {
                if(itemInstance.Reference.IsClass(
                        EquipmentItem.ItemType.Consumable,
                        EquipmentItem.ConsumableSubType.Herb
                    )
                ) 
                {
                    return fireTinders.Contains(itemInstance.Reference) && itemInstance.FoodIsSpoiled() && RequirementTinder != itemInstance;
                }
                else
                {
                    return fireTinders.Contains(itemInstance.Reference) && RequirementTinder != itemInstance;
                }
            }
            else if(slotIdentifier == "fuel") 
            {
                // Water counts as fuel only when at least half full (drinkPercent 0.5 or more).
                return fireFuels.Contains(itemInstance.Reference)
                    || (itemInstance.ReferenceId == "water" && itemInstance.drinkPercent >= 0.5f);
            }
            return false;
        }

        /// <summary>
        /// Returns the removed starter or tinder to the inventory. Other slots leave item null, and
        /// the refresh falls back to Craft.
        /// </summary>
        void IInventorySlotIOHandler.OnSlotOutput(string slotIdentifier)
        {
            EquipmentItemRuntime item = null;
            if(slotIdentifier == "starter")
            {
                SurvivorEquipmentInstance.AddItem(RequirementStarter, false, false);
                item = RequirementStarter;
                RequirementStarter = null;
            }
            else if(slotIdentifier == "tinder")
            {
                SurvivorEquipmentInstance.AddItem(RequirementTinder, false, false);
                item = RequirementTinder;
                RequirementTinder = null;
            }

            RefreshSlots(false, item != null ? item.Reference.backpackDisplayCategory : EquipmentItem.BackpackCategory.Craft);
        }

        /// <summary>
        /// Clears the slot reference without giving the item back to the inventory.
        /// </summary>
        void IInventorySlotIOHandler.OnSlotDestroy(string slotIdentifier)
        {
            if(slotIdentifier == "starter")
            {
                RequirementStarter = null;
            }
            else if(slotIdentifier == "tinder")
            {
                RequirementTinder = null;
            }
            RefreshSlots(false, EquipmentItem.BackpackCategory.Craft);
        }

        public override void OnGameLoaded()
        {
            base.OnGameLoaded();

            // Save data is keyed by a transform-derived id, so each fire placed in the scene loads
            // its own entry.
            var container = SaveManager.Instance.ReadContainer(
                "fire_" + TransformSaveUtils.GetIdOfTransform(transform)
            );

            // Without a saved entry the fire keeps the state set in OnEnable.
            if (container == null) return;

            State = (FireState)container.GetEntry<int>("burningState");
            FireStartsLeft = container.GetEntry<int>("burningLeft");
            FireTimeLeft = container.GetEntry<float>("burningTime");

            if (State == FireState.BURNING)
            {
                ForceLightup();

                // ForceLightup resets the time to a full burn and uses up a lighting, so the saved
                // values are read again afterwards.
                FireTimeLeft = container.GetEntry<float>("burningTime");
                FireStartsLeft = container.GetEntry<int>("burningLeft");

                InteractionEntity.IsInteractable = true;
            }
            else if(State == FireState.BURNED_OUT) {
                // For a burned-out fire, each cooking spot loads its contents and is hidden when
                // empty. The fire itself stops being interactable.
                RefreshVisuals();

                var spots = GetComponentsInChildren<CookingSpot>();
                for (int i = 0; i < spots.Length; i++)
                {
                    var target = spots[i];

                    target.OnGameLoaded();
                    target.gameObject.SetActive(!target.IsEmpty);
                }

                InteractionEntity.IsInteractable = false;
            }
        }

        /// <summary>
        /// Writes the state as an int with the remaining lights and burn time, under the same key
        /// OnGameLoaded reads.
        /// </summary>
        public override void OnGameSaving()
        {
            base.OnGameSaving();

            var container = new SaveContainer(
                "fire_" + TransformSaveUtils.GetIdOfTransform(transform)
            );
            container.SetEntry("burningState", (int)State);
            container.SetEntry("burningLeft", FireStartsLeft);
            container.SetEntry("burningTime", FireTimeLeft);
            SaveManager.Instance.UpdateSave(container);
        }
    }
}
