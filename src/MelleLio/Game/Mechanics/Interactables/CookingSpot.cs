/*
 * Runs a cooking spot that sits under a Fire. It holds up to three runtime items: a base food or
 * container, water, and a recipe result. It offers them to the inventory UI as slots and advances
 * their cooking and warming over time. While a survivor is attached through Initialize, Update
 * advances cooking every frame. After Deinitialize, environment minute ticks advance it instead.
 * The slot handler callbacks move items between the spot and SurvivorEquipmentInstance, ask the
 * parent Fire to rebuild its slots, and redraw the visuals. All three items are saved in a
 * container keyed by the transform's id.
 */
using System.Collections.Generic;
using UnityEngine;
using MelleLio.Audio;
using MelleLio.Engine.Environment;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Audio;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Engine.Saves;
using MelleLio.Engine.Localization;
using static MelleLio.UI.Character.UIInventory;
using MelleLio.Game.Survivor.Skills;

namespace MelleLio.Game.Mechanics.Interactables
{
    public class CookingSpot : MonoBehaviour, ISaveable, IInventorySlotIOHandler, IEnvironmentTimeListener
    {
        /// <summary>
        /// Scales every cooking increment in UpdateFood after the skill-based rate is computed; 2
        /// doubles the rate, and 0 stops cooking progress while warming still runs.
        /// </summary>
        public float cookingMultiplier = 1f;
        [Header("Slot Localization")]
        public string slotContainerLocaleId = "Food / Container";
        public string slotFoodLocaleId = "Food";
        public string slootFoodWaterLocaleId = "item_drink_water_name";

        [Header("Data")]
        public List<EquipmentItem> baseItemWhitelist;
        /// <summary>
        /// Items accepted by the water slot while it is empty; once water is present, the slot
        /// accepts the water's allowed containers instead.
        /// </summary>
        public List<EquipmentItem> waterItemWhitelist;
        /// <summary>
        /// Recipes are looked up by base item alone to decide whether water and result slots exist,
        /// and by base plus ingredient to create a result.
        /// </summary>
        public List<CookingSpotRecipe> recipeWhitelist;
        [Space]
        public Color foodTintRaw;
        public Color foodTintCooked;
        public Color foodTintBurned;
        public Color foodTintSpoiled;
        /// <summary>
        /// Template for the water created by the skip action in Update; it starts with zero cooked
        /// progress, so it must boil before the result slot appears.
        /// </summary>
        public EquipmentItem waterReference;

        [Header("Dialogues")]
        [SerializeField] private List<DialogueClip> rawFoodClips;
        [SerializeField] private List<DialogueClip> cookedFoodClips;
        [SerializeField] private List<DialogueClip> burnedFoodClips;
        /// <summary>
        /// These hold the Time.time at which each dialogue context last played; with the 15-second
        /// check in PlayDialogueForContext, a start value of 20 means no status line plays until
        /// Time.time reaches 35.
        /// </summary>
        private float timeSinceLastCooked = 20f;
        private float timeSinceLastRaw = 20f;
        private float timeSinceLastBurned = 20f;

        [Header("Components")]
        public Transform baseTransformLocation;

        public AudioInstance boilingSfx;
        public ParticleSystem boilingVfx;
        public GameObject potWaterPreview;

        [Header("Skill Integration")]
        public Skill cookingSkill;
        public string skillEffectorCooking;
        public string skillEffectorBurning;

        /// <summary>
        /// Food or container in the base slot; recipe lookups use its Reference as the recipe's
        /// base item.
        /// </summary>
        public EquipmentItemRuntime CurrentBaseItem { get; private set; }
        /// <summary>
        /// Water in the container; while present it is the item UpdateFood cooks, ahead of both the
        /// base and the result.
        /// </summary>
        private EquipmentItemRuntime CurrentWaterItem { get; set; }
        /// <summary>
        /// Created from a recipe's resultItem when an ingredient goes into the sub slot; while set,
        /// it replaces the base as the cooked item and hides the base slot.
        /// </summary>
        private EquipmentItemRuntime CurrentResultItem { get; set; }
        private Fire FireInstance { get; set; }
        public bool IsEmpty => CurrentBaseItem == null && CurrentWaterItem == null && CurrentResultItem == null;
        private GameObject VisualInstance { get; set; }
        private Renderer[] VisualInstanceRenderers { get; set; }
        private CookingSpotRecipe CurrentRecipe { get; set; }
        /// <summary>
        /// Descriptor whose progressor UpdateFood keeps current; GetSlots reassigns it on every
        /// call, ending on the water or result slot when those apply.
        /// </summary>
        private InventoryOutputDescriptor CurrentSlotDescriptor { get; set; }
        /// <summary>
        /// Set when a non-water item leaves the raw state while no survivor is attached; Initialize
        /// turns it into one cooking skill point.
        /// </summary>
        private bool HasSkillpoint { get; set; } = false;

        /// <summary>
        /// Non-null only between Initialize and Deinitialize; Update and OnEnvironmentMinutePassed
        /// use it to decide which of them advances cooking.
        /// </summary>
        public SurvivorCore SurvivorCoreInstance { get; set; }
        public SurvivorSkills SurvivorSkillsInstance { get; set; }
        public SurvivorEquipment SurvivorEquipmentInstance { get; set; }

        protected void OnEnable()
        {
            // The parent Fire's State gates both cooking and slot availability, so this component
            // must sit under a Fire.
            FireInstance = GetComponentInParent<Fire>();
            RefreshVisuals();

            // Registering for environment ticks lets cooking continue through
            // OnEnvironmentMinutePassed when no survivor is attached.
            EnvironmentCore.Instance.RegisterTimeListener(this, this.gameObject);
        }

        #region Updaters
        private void Update()
        {
            if (SurvivorCoreInstance == null)
                return;

            // The skip action fills an empty recipe-capable container with fresh water; it needs a
            // burning fire and no water or result already present.
            if (Control.ListenActionStart("ui_skip")
                && FireInstance.State == FireState.BURNING
                && CurrentBaseItem != null
                && CurrentWaterItem == null && CurrentResultItem == null
                && recipeWhitelist.Find(x => x.baseItem == CurrentBaseItem.Reference) != null)
            {
                CurrentWaterItem = new EquipmentItemRuntime(waterReference);
                CurrentWaterItem.FoodStatCooked = 0f;
                // Cooking pot bases yield a drink amount of 1 and other bases 0.3; OnSlotInput
                // later passes this value to DecayAddActive when the water is poured into a
                // container.
                CurrentWaterItem.drinkPercent = (CurrentBaseItem.ReferenceId.StartsWith("cooking_pot") ? 1f : 0.3f);

                // Clearing the recipe keeps the result slot drag-locked until an ingredient sets a
                // new recipe.
                CurrentRecipe = null;

                QuestManager.Instance.OnObjectiveCustomTriggerTracked("cook_meltwater");
                GetComponentInParent<Fire>().RefreshSlots(false, EquipmentItem.BackpackCategory.Food);
                RefreshVisuals();
            }

            // Dividing by the environment update interval makes the frame steps add up to 1 per
            // interval, matching the UpdateFood(1f) step of a minute tick; for example, deltaTime
            // 0.02 with interval 2 gives 0.01.
            UpdateFood(Time.deltaTime / EnvironmentCore.Instance.UpdateInterval);
        }
        #endregion

        private void OnDisable()
        {
            // Skips deregistration when the environment singleton no longer exists.
            if (EnvironmentCore.Instance == null)
                return;

            EnvironmentCore.Instance.DeregisterTimeListener(this);
        }

        public List<InventoryOutputDescriptor> GetSlots()
        {
            var list = new List<InventoryOutputDescriptor>();

            // With the fire out and an empty base slot, no slots are offered; a base item stays
            // reachable after the fire dies.
            if (FireInstance.State != FireState.BURNING && CurrentBaseItem == null)
                return list;

            // Container or base item
            var descBase = new InventoryOutputDescriptor();
            descBase.currentInstance.Add(CurrentBaseItem);
            descBase.handler = this;
            descBase.identifier = "base";
            descBase.label = LocalizationManager.GetString(slotContainerLocaleId);
            descBase.worldPos = transform.position;

            // The container cannot be dragged or used while it holds water or a result, so it
            // cannot be separated from its contents.
            descBase.dragLocked = (CurrentResultItem != null || CurrentWaterItem != null);
            descBase.actionLocked = (CurrentResultItem != null || CurrentWaterItem != null);

            if (CurrentBaseItem != null && CurrentBaseItem.Reference.AllowCooking)
            {
                // The progressor is cooked progress relative to the raw threshold, so 0.3 cooked
                // with a threshold of 0.6 shows 0.5; cookable base food also overrides the action
                // lock set above.
                descBase.progressor = (CurrentBaseItem.FoodStatCooked / CurrentBaseItem.Reference.foodRawCookingTreshold);
                descBase.actionLocked = false;
            }

            CurrentSlotDescriptor = descBase;
            list.Add(descBase);


            // Water slot
            if (CurrentBaseItem != null && CurrentResultItem == null && recipeWhitelist.Find(x => x.baseItem == CurrentBaseItem.Reference) != null)
            {
                var descWater = new InventoryOutputDescriptor();
                descWater.currentInstance.Add(CurrentWaterItem);
                descWater.handler = this;
                descWater.identifier = "water";
                descWater.dragLocked = true;
                descWater.label = LocalizationManager.GetString(slootFoodWaterLocaleId);
                
                // Progress tracking moves to the water slot even when the slot is removed just
                // below.
                CurrentSlotDescriptor = descWater;
                list.Add(descWater);

                // An empty water slot is offered only while the fire burns; once water is in, the
                // base slot is hidden so the container stays put.
                if (CurrentWaterItem == null && FireInstance.State != FireState.BURNING)
                    list.Remove(descWater);

                if (CurrentWaterItem != null)
                    list.Remove(descBase);
            }


            // Result slot
            if (CurrentBaseItem != null)
            {

                // The result slot appears once the water is no longer raw or a result already
                // exists, and only for bases that have a recipe.
                if ((CurrentWaterItem != null && !CurrentWaterItem.FoodIsRaw()) || CurrentResultItem != null)
                {
                    if (recipeWhitelist.Find(x => x.baseItem == CurrentBaseItem.Reference) != null)
                    {
                        var descRes = new InventoryOutputDescriptor();
                        descRes.currentInstance.Add(CurrentResultItem);
                        descRes.handler = this;
                        descRes.identifier = "sub";
                        descRes.label = LocalizationManager.GetString(slotFoodLocaleId);
                        // Without a chosen recipe the result is always drag-locked; with one, its
                        // allowTaking flag decides.
                        descRes.dragLocked = CurrentRecipe != null ? !CurrentRecipe.allowTaking : true;

                        if (CurrentResultItem != null && CurrentResultItem.Reference.AllowCooking)
                        {
                            descRes.progressor = (CurrentResultItem.FoodStatCooked / CurrentResultItem.Reference.foodRawCookingTreshold);
                            descRes.actionLocked = false;
                        }

                        // While a result exists, its descriptor receives progress updates instead
                        // of the water or base descriptor.
                        if (CurrentResultItem != null)
                            CurrentSlotDescriptor = descRes;


                        list.Add(descRes);

                        if (CurrentResultItem != null)
                            list.Remove(descBase);
                    }
                }
            }

            for (int i = 0; i < list.Count; i++)
            {
                InventoryOutputDescriptor lDesc = list[i];

                // You can pass positional offset by manipulating [Viewport Space]
                var vpRos = SurvivorCoreInstance.CameraInstance.WorldToViewportPoint(transform.position);
                // Slots stack upward in viewport space: index 0 sits at the spot itself, and index
                // 2 sits 0.2 of the screen height higher.
                vpRos = new Vector3(vpRos.x, vpRos.y + (i * 0.1f), vpRos.z);

                lDesc.worldPos = SurvivorCoreInstance.CameraInstance.ViewportToWorldPoint(vpRos);
            }

            return list;
        }

        public void Initialize(SurvivorCore survivorCoreInstance)
        {
            SurvivorCoreInstance = survivorCoreInstance;
            SurvivorEquipmentInstance = survivorCoreInstance.SurvivorEquipmentInstance;
            SurvivorSkillsInstance = survivorCoreInstance.GetComponent<SurvivorSkills>();

            // Grants the skill point banked while no survivor was attached, then clears the flag
            // so the point is granted only once.
            if (HasSkillpoint)
            {
                SurvivorSkillsInstance.AddPoints(cookingSkill, 1);
                HasSkillpoint = false;
            }

            PlayStatusDialogue();
        }

        public void Deinitialize()
        {
            SurvivorCoreInstance = null;
            SurvivorEquipmentInstance = null;
            SurvivorSkillsInstance = null;
        }

        private void PlayStatusDialogue()
        {
            // The result, when present, is the food being commented on; otherwise the base item
            // is.
            EquipmentItemRuntime lRuntime = (CurrentResultItem == null ? CurrentBaseItem : CurrentResultItem);

            if (lRuntime == null)
                return;


            // Only the Raw, Default and Burned states have dialogue; any other food state plays
            // nothing.
            switch (lRuntime.GetFoodState())
            {
                case EquipmentItemRuntime.FoodState.Raw:
                    PlayDialogueForContext(rawFoodClips, ref timeSinceLastRaw);
                    break;

                case EquipmentItemRuntime.FoodState.Default:
                    PlayDialogueForContext(cookedFoodClips, ref timeSinceLastCooked);
                    break;

                case EquipmentItemRuntime.FoodState.Burned:
                    PlayDialogueForContext(burnedFoodClips, ref timeSinceLastBurned);
                    break;
            }
        }

        private void PlayDialogueForContext(List<DialogueClip> list, ref float cooldownTime)
        {
            // Each context has its own 15-second cooldown: if a raw line played at 100 seconds,
            // the next raw line waits until 115.
            if ((Time.time - cooldownTime) < 15f)
                return;

            cooldownTime = Time.time;

            // Integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can be
            // chosen.
            var clip = list[Random.Range(0, list.Count)];

            SurvivorCoreInstance.SurvivorAudioInstance.DialoguePlay(clip, false);
        }

        #region Helpers
        private void RefreshBoilingFx(bool enabled)
        {
            // Plain boiling water plays at a higher pitch (1.15) than a pot holding a recipe
            // result (1).
            boilingSfx.Instance.pitch = (CurrentResultItem != null ? 1f : 1.15f);

            // Play and Stop are called only on a state change, so the effects are not restarted
            // every frame.
            if (enabled && !boilingSfx.Instance.isPlaying)
                boilingSfx.Play(true);

            if (!enabled && boilingSfx.Instance.isPlaying)
                boilingSfx.Stop();


            if (enabled && !boilingVfx.isPlaying)
                boilingVfx.Play(true);

            if (!enabled && boilingVfx.isPlaying)
                boilingVfx.Stop();
        }

        private void RefreshVisuals()
        {
            VisualInstance = null;
            // Cached visuals are cleared first, so RefreshCookingColor cannot reach renderers of a
            // destroyed instance.
            VisualInstanceRenderers = new Renderer[0];

            TransformUtil.DestroyAllChildren(baseTransformLocation);


            // Only the base item's first worldspace prefab is shown; water and result have no
            // model here besides the pot water preview.
            if (CurrentBaseItem != null && CurrentBaseItem.Reference.PrefabWorldspace[0] != null)
            {
                VisualInstance = Instantiate(CurrentBaseItem.Reference.PrefabWorldspace[0], baseTransformLocation);
                VisualInstance.transform.localPosition = Vector3.zero;

                VisualInstanceRenderers = VisualInstance.GetComponentsInChildren<Renderer>();
            }

            // The water mesh shows only for cooking pot bases that hold water or a result.
            potWaterPreview.SetActive(CurrentBaseItem != null && CurrentBaseItem.ReferenceId.StartsWith("cooking_pot") && (CurrentWaterItem != null || CurrentResultItem != null));
        }

        private void RefreshCookingColor()
        {
            // Tinting applies to base food; once a result exists, the base acts as a container and
            // keeps its colours.
            if (CurrentBaseItem == null || CurrentResultItem != null || VisualInstance == null)
                return;


            Color col = CurrentBaseItem.GetFoodStatusColor(foodTintRaw, foodTintCooked, foodTintBurned, foodTintSpoiled);

            for (int i = 0; i < VisualInstanceRenderers.Length; i++)
            {
                // Renderer.materials returns per-renderer material instances, so the tint does not
                // change the shared material asset.
                for (int j = 0; j < VisualInstanceRenderers[i].materials.Length; j++)
                    VisualInstanceRenderers[i].materials[j].SetColor("_Color", col);
            }
        }

        private void UpdateFood(float timeModifier)
        {
            // The item to cook is picked in the order water, then result, then base: water boils
            // first, and a result replaces the base.
            EquipmentItemRuntime lRuntime = (CurrentResultItem == null ? CurrentBaseItem : CurrentResultItem);

            if (CurrentWaterItem != null)
                lRuntime = CurrentWaterItem;


            // Nothing cooks while the fire is out or the chosen item is not cookable, and the
            // boiling effects are switched off.
            if (FireInstance.State != FireState.BURNING || lRuntime == null || !lRuntime.Reference.AllowCooking)
            {
                RefreshBoilingFx(false);
                return;
            }

            // --- COOKING STATS ---
            if (lRuntime.Reference.AllowCooking)
            {
                if (CurrentSlotDescriptor != null)
                {
                    CurrentSlotDescriptor.progressor = (lRuntime.FoodStatCooked / lRuntime.Reference.foodRawCookingTreshold);
                    CurrentSlotDescriptor.actionLocked = false;
                }

                // Boiling effects run for food and for water that has boiled, but not while the
                // water is still raw.
                RefreshBoilingFx(CurrentWaterItem == null || !CurrentWaterItem.FoodIsRaw());
                RefreshCookingColor();

                // Falls back to the global skill module when no survivor is initialized, as on
                // environment ticks.
                if (SurvivorSkillsInstance == null)
                    SurvivorSkillsInstance = SurvivorCore.InstanceSkillModule;

                float lSkillValue = SurvivorSkillsInstance.GetValue(cookingSkill, skillEffectorCooking);

                // For items that can burn, the burning effector's value replaces the cooking one
                // past the burned threshold, changing how fast they burn further.
                if (lRuntime.Reference.FoodAllowBurnedStats && lRuntime.FoodStatCooked > lRuntime.Reference.foodBurnedCookingTreshold)
                    lSkillValue = SurvivorSkillsInstance.GetValue(cookingSkill, skillEffectorBurning);

                float lBaseCooking = lRuntime.Reference.foodRawCookingTreshold;
                // The step is the raw threshold divided by (CookingTimePerSub times the skill
                // value); threshold 0.6, CookingTimePerSub 30 and skill 1 give 0.02 per step at
                // timeModifier 1, reaching the threshold in 30 steps.
                float lAmount = timeModifier * (lBaseCooking / (lRuntime.Reference.CookingTimePerSub * lSkillValue));

                // Once past raw, progress slows to a third, so 0.02 becomes about 0.0067 and
                // overcooking takes three times as many steps.
                if (!lRuntime.FoodIsRaw())
                    lAmount = lAmount / 3f;

                var prevState = !lRuntime.FoodIsRaw();
                lRuntime.FoodStatCooked = lRuntime.FoodStatCooked + (lAmount * cookingMultiplier);
                // Progress is kept within 0 to 1 after the multiplier is applied.
                lRuntime.FoodStatCooked = Mathf.Clamp01(lRuntime.FoodStatCooked);

                // When the item leaves the raw state, a present survivor gets rebuilt slots (so
                // the result slot can appear) and a skill point; without a survivor, only
                // non-water items bank a point for Initialize.
                if (!lRuntime.FoodIsRaw() != prevState && SurvivorCoreInstance != null)
                {
                    GetComponentInParent<Fire>().RefreshSlots(false, EquipmentItem.BackpackCategory.Food);
                    SurvivorSkillsInstance.AddPoints(cookingSkill, 1);
                }
                else if (!lRuntime.FoodIsRaw() != prevState && lRuntime != CurrentWaterItem && SurvivorCoreInstance == null)
                {
                    HasSkillpoint = true;
                }
            }

            if (lRuntime.Reference.FoodWarmingAllowed && lRuntime.Reference.HasTemperature)
            {
                // Warming adds 2.5 per step, capped at 5 above the item's warming threshold, so a
                // threshold of 40 caps at 45.
                lRuntime.AddTemperature(2.5f * timeModifier);
                lRuntime.ActualTemperature = Mathf.Clamp(lRuntime.ActualTemperature, 0f, lRuntime.Reference.FoodWarmingTemperatureTreshold + 5f);
            }
        }

        CookingSpotRecipe GetRecipeFor(EquipmentItem baseItem, EquipmentItem subItem)
        {
            // Returns the first recipe matching both the base and the ingredient, or null.
            return recipeWhitelist.Find(x => (x.baseItem == baseItem && x.subItem == subItem));
        }
        #endregion

        #region IInventorySlotIOHandler
        void IInventorySlotIOHandler.OnSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
        {
            if (slotIdentifier == "base")
            {
                // Replacing the base first returns the previous base to the survivor's equipment.
                if (CurrentBaseItem != null)
                    SurvivorEquipmentInstance.AddItem(CurrentBaseItem, false, false);

                CurrentBaseItem = itemInstance;
                CurrentRecipe = null;
                SurvivorEquipmentInstance.RemoveItem(itemInstance);

                GetComponentInParent<Fire>().RefreshSlots(false, EquipmentItem.BackpackCategory.Food);
            }else if(slotIdentifier == "water")
            {
                // With water already in, the incoming item is a container to fill: the water's
                // drinkPercent goes to DecayAddActive, and the container leaves the inventory.
                if(CurrentWaterItem != null)
                {
                    SurvivorEquipmentInstance.DecayAddActive(itemInstance, false, CurrentWaterItem.drinkPercent);
                    SurvivorEquipmentInstance.RemoveItem(itemInstance);

                    // An unbroken container carries the water back into the equipment and empties
                    // the water slot; otherwise the water stays here.
                    if(!itemInstance.ActualDecayBroken)
                    {
                        CurrentWaterItem.containerItem = itemInstance;
                        SurvivorEquipmentInstance.AddItem(CurrentWaterItem, false, false);
                        CurrentWaterItem = null;
                    }

                    GetComponentInParent<Fire>().RefreshSlots(false, itemInstance.Reference.backpackDisplayCategory);
                }
                else
                {
                    // With no water present, the incoming item is water in a container: the water
                    // stays here and its container goes back to the inventory.
                    CurrentWaterItem = itemInstance;
                    CurrentRecipe = null;
                    SurvivorEquipmentInstance.RemoveItem(itemInstance);
                    SurvivorEquipmentInstance.AddItem(CurrentWaterItem.containerItem, true, false);
                    CurrentWaterItem.containerItem = null;

                    GetComponentInParent<Fire>().RefreshSlots(false, itemInstance.Reference.backpackDisplayCategory);
                }
            } else if(slotIdentifier == "sub")
            {
                // AllowSlotInput accepts the sub slot only when a base item exists, which this
                // lookup relies on.
                var lRecipe = GetRecipeFor(CurrentBaseItem.Reference, itemInstance.Reference);

                if(lRecipe != null)
                {
                    // Adding an ingredient consumes both it and the water, and the recipe's result
                    // becomes the item that cooks.
                    CurrentResultItem = new EquipmentItemRuntime(lRecipe.resultItem);
                    SurvivorEquipmentInstance.RemoveItem(itemInstance);

                    if (itemInstance.ReferenceId.StartsWith("egg"))
                        QuestManager.Instance.OnObjectiveCustomTriggerTracked("cook_boilegg");

                    CurrentWaterItem = null;
                    CurrentRecipe = lRecipe;
                }
                else
                {
                    CurrentRecipe = null;
                }
                
                GetComponentInParent<Fire>().RefreshSlots(false, itemInstance.Reference.backpackDisplayCategory);
            }

            RefreshVisuals();
        }

        bool IInventorySlotIOHandler.AllowSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
        {
            if (slotIdentifier == "base")
                return baseItemWhitelist.Contains(itemInstance.Reference);

            // An empty water slot takes whitelisted water; a filled one takes the containers that
            // the water allows.
            if (slotIdentifier == "water")
                return ((CurrentWaterItem == null && waterItemWhitelist.Contains(itemInstance.Reference)) || (CurrentWaterItem != null && CurrentWaterItem.Reference.allowedContainers.Contains(itemInstance.Reference)));

            if (slotIdentifier == "sub")
            {
                if (CurrentBaseItem == null)
                    return false;

                var cIsHerb = itemInstance.Reference.ItemConsumableClass == EquipmentItem.ConsumableSubType.Herb;
                // Burned ingredients are rejected, and spoiled ones too unless they are herbs.
                if ((itemInstance.FoodIsSpoiled() && !cIsHerb) || itemInstance.FoodIsBurned())
                    return false;

                // An ingredient needs water in the pot, no existing result, and a recipe for this
                // base and ingredient.
                return (CurrentResultItem == null && CurrentWaterItem != null && GetRecipeFor(CurrentBaseItem.Reference, itemInstance.Reference) != null);
            }

            return false;
        }

        void IInventorySlotIOHandler.OnSlotOutput(string slotIdentifier)
        {
            EquipmentItemRuntime lRemoved = null;

            if (slotIdentifier == "base")
            {
                // Only pop the actual item if it isn't being cooked
                if (CurrentResultItem == null)
                {
                    // The base returns to the equipment only when no result is in it; otherwise
                    // taking the base does nothing.
                    SurvivorEquipmentInstance.AddItem(CurrentBaseItem, false, false);
                    lRemoved = CurrentBaseItem;
                    CurrentBaseItem = null;
                }
            }
            else if (slotIdentifier == "sub" && CurrentRecipe != null && CurrentRecipe.allowTaking)
            {
                // Taking the result clears both water and result, leaving only the base.
                SurvivorEquipmentInstance.AddItem(CurrentResultItem, false, false);

                CurrentWaterItem = null;
                CurrentResultItem = null;
            }
            RefreshVisuals();
            // Rebuilds the slots for a removed base item's category, or for Food otherwise.
            GetComponentInParent<Fire>().RefreshSlots(false, (lRemoved != null ? lRemoved.Reference.backpackDisplayCategory : EquipmentItem.BackpackCategory.Food));
        }

        void IInventorySlotIOHandler.OnSlotDestroy(string slotIdentifier)
        {
            // Clears the slot's item without returning it to the equipment.
            if (slotIdentifier == "base")
                CurrentBaseItem = null;
            else if (slotIdentifier == "water")
                CurrentWaterItem = null;
            else if (slotIdentifier == "sub")
                CurrentResultItem = null;

            GetComponentInParent<Fire>().RefreshSlots(false, EquipmentItem.BackpackCategory.Food);
            RefreshVisuals();
        }
        #endregion

        #region ISaveable
        public void OnGameLoaded()
        {
            // The key matches the one written in OnGameSaving; with no saved container, the spot
            // keeps its current state.
            var lContainer = SaveManager.Instance.ReadContainer("cook_" + TransformSaveUtils.GetIdOfTransform(transform));
            if (lContainer == null)
                return;

            // Base item
            var lBaseSave = lContainer.GetEntry<EquipmentItemRuntime.Saveable>("base");
            if (lBaseSave != null)
            {
                // Entries whose reference id is not in the item database are skipped, leaving that
                // slot unchanged.
                EquipmentItem lReference = SurvivorEquipment.Instance.ItemDatabase.Items.Find(x => x.Id == lBaseSave.referenceId);

                if (lReference != null)
                {
                    CurrentBaseItem = new EquipmentItemRuntime(lReference);
                    CurrentBaseItem.SetupFromSave(lBaseSave, SurvivorEquipment.Instance.ItemDatabase);
                }
            }

            // Water item
            var lWaterSave = lContainer.GetEntry<EquipmentItemRuntime.Saveable>("wat");
            if (lWaterSave != null)
            {
                EquipmentItem lReference = SurvivorEquipment.Instance.ItemDatabase.Items.Find(x => x.Id == lWaterSave.referenceId);

                if (lReference != null)
                {
                    CurrentWaterItem = new EquipmentItemRuntime(lReference);
                    CurrentWaterItem.SetupFromSave(lWaterSave, SurvivorEquipment.Instance.ItemDatabase);
                }
            }

            // Result item
            var lResSave = lContainer.GetEntry<EquipmentItemRuntime.Saveable>("res");
            if (lResSave != null)
            {
                EquipmentItem lReference = SurvivorEquipment.Instance.ItemDatabase.Items.Find(x => x.Id == lResSave.referenceId);

                if (lReference != null)
                {
                    CurrentResultItem = new EquipmentItemRuntime(lReference);
                    CurrentResultItem.SetupFromSave(lResSave, SurvivorEquipment.Instance.ItemDatabase);
                }
            }

            RefreshVisuals();
        }

        public void OnGameSaving()
        {
            var lContainer = new SaveContainer("cook_" + TransformSaveUtils.GetIdOfTransform(transform));

            // Empty slots are written as null entries, which OnGameLoaded skips through its null
            // checks.
            if (CurrentBaseItem != null)
                lContainer.SetEntry("base", new EquipmentItemRuntime.Saveable(CurrentBaseItem));
            else
                lContainer.SetEntry<EquipmentItemRuntime.Saveable>("base", null);


            if (CurrentResultItem != null)
                lContainer.SetEntry("res", new EquipmentItemRuntime.Saveable(CurrentResultItem));
            else
                lContainer.SetEntry<EquipmentItemRuntime.Saveable>("res", null);


            if(CurrentWaterItem != null)
                lContainer.SetEntry("wat", new EquipmentItemRuntime.Saveable(CurrentWaterItem));
            else
                lContainer.SetEntry<EquipmentItemRuntime.Saveable>("wat", null);


            SaveManager.Instance.UpdateSave(lContainer);
        }
        #endregion

        public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
            // Cooking is updated from Update() instead, here to not break the addiitve sub formula, during a burning session
            if (SurvivorCoreInstance != null)
                return;

            // With no survivor attached, each environment minute counts as one full cooking step.
            UpdateFood(1f);
        }
        public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
        {
        }
        public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
        {
        }
    }
}
