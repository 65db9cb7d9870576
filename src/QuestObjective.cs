using Sirenix.OdinInspector;
using UnityEngine;

using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Crafting;
using MelleLio.Game.Survivor.Mapping;
using MelleLio.Engine.Environment;
using System.Collections.Generic;
using System;
using MelleLio.Game.Survivor.Interaction;

/// <summary>
/// Data-driven quest objective.
/// </summary>
public class QuestObjective : ScriptableObject
{
    // INTERNAL PROPERTIES

    [HeaderAttribute("Data")]

    [SerializeField]
    [HideInInspector]
    private Quest parentQuest;

    /// <summary>
    /// Runtime passes this id as the modal window id whenever one of this objective's dialogs
    /// opens.
    /// </summary>
    [SerializeField]
    [ReadOnlyAttribute]
    private string objectiveId;

    [SerializeField]
    private string uiObjectiveDescriptionStringLocaleId;

    /// <summary>
    /// Runtime hides this objective's world pings until the gameplay day count reaches this value;
    /// 0 shows them from the start.
    /// </summary>
    [HeaderAttribute("Main Objective Settings")]

    [SerializeField]
    [LabelText("Min Gameplay Days To Continue")]
    [MinValue(0)]
    private int survivedDaysNeeded = 0;

    /// <summary>
    /// Each entry yields one world ping. An empty list produces no pings, and a null list throws
    /// when pings are requested.
    /// </summary>
    [SerializeField]
    [ListDrawerSettingsAttribute(Expanded = true)]
    private List<QuestObjectivePing> objectivePings;

    /// <summary>
    /// Location id that must be in the Revealed state before pings show. Runtime skips the lookup
    /// only for string.Empty, and an id matching no location disables the check.
    /// </summary>
    [SerializeField]
    private string requiredLocationRevealed;

    /// <summary>
    /// Both the reveal and discover flags use onCompleteLocation as their target id.
    /// </summary>
    [SerializeField]
    private bool onCompleteRevealLocation = false;

    [SerializeField]
    private bool onCompleteDiscoverLocation = false;

    [SerializeField]
    private string onCompleteLocation;

    [SerializeField]
    private List<string> onStartEvents;

    [SerializeField]
    private string onStartTutorialPopup;

    [SerializeField]
    private EnvironmentWeatherConditionProfile onCompleteWeatherSwitch = null;

    /// <summary>
    /// Only the fields for the selected objectiveKind are drawn in the Inspector. Fields for other
    /// kinds are hidden but keep their serialized values.
    /// </summary>
    [HeaderAttribute("Type Specific Settings")]

    [SerializeField]
    private ObjectiveType objectiveKind = ObjectiveType.Loot;

    /// <summary>
    /// Runtime copies each stack's item and count into its own tracking lists when the objective is
    /// created. Stacks with the same item stay as separate entries.
    /// </summary>
    [SerializeField]
    [ShowIfAttribute("objectiveKind", ObjectiveType.Loot)]
    private List<EquipmentItemStack> lootRequirement;

    [SerializeField]
    [ShowIfAttribute("objectiveKind", ObjectiveType.Loot)]
    private bool lootShowInUI;

    /// <summary>
    /// Must be set for Craft objectives, because the runtime constructor reads its RequiredItems
    /// with no null check.
    /// </summary>
    [SerializeField]
    [ShowIfAttribute("objectiveKind", ObjectiveType.Craft)]
    private CraftingRecipe craftRequirement = null;

    [SerializeField]
    [ShowIfAttribute("objectiveKind", ObjectiveType.Craft)]
    private bool craftShowInUI;

    [SerializeField]
    [ShowIfAttribute("objectiveKind", ObjectiveType.LocationTrigger)]
    private string locationId;

    [SerializeField]
    [ShowIfAttribute("objectiveKind", ObjectiveType.ActionTrigger)]
    private string triggerId;

    [SerializeField]
    [ShowIfAttribute("objectiveKind", ObjectiveType.WaitTime)]
    private int waitHours = 0;

    [HeaderAttribute("Cutscenes")]

    [SerializeField]
    private bool objectiveUseStartingCutscene = false;

    [SerializeField]
    [ShowIfAttribute("objectiveUseStartingCutscene", true)]
    [GUIColor(0, 1, 0, 1)]
    private string startingDialogTitleLocaleId;

    [SerializeField]
    [ShowIfAttribute("objectiveUseStartingCutscene", true)]
    [GUIColor(0, 1, 0, 1)]
    private string startingDialogContentLocaleId;

    /// <summary>
    /// Played with no listener when the starting title and content ids are both empty; otherwise a
    /// dialog is shown instead.
    /// </summary>
    [SerializeField]
    [ShowIfAttribute("objectiveUseStartingCutscene", true)]
    [GUIColor(0, 1, 0, 1)]
    public Cutscene startingVoiceClip = null;

    [SerializeField]
    private bool objectiveUseEndingCutscene = false;

    /// <summary>
    /// When set, the credits start and the game pauses once this objective's dialog closes or its
    /// ending clip finishes.
    /// </summary>
    [SerializeField]
    [ShowIfAttribute("objectiveUseEndingCutscene", true)]
    private bool isGameEnding = false;

    [SerializeField]
    [ShowIfAttribute("objectiveUseEndingCutscene", true)]
    [GUIColor(0, 1, 0, 1)]
    private string endingDialogTitleLocaleId;

    [SerializeField]
    [ShowIfAttribute("objectiveUseEndingCutscene", true)]
    [GUIColor(0, 1, 0, 1)]
    private string endingDialogContentLocaleId;

    /// <summary>
    /// This is the only clip played with the runtime as its listener, so only its finish can
    /// trigger the game-ending credits.
    /// </summary>
    [SerializeField]
    [ShowIfAttribute("objectiveUseEndingCutscene", true)]
    [GUIColor(0, 1, 0, 1)]
    public Cutscene endingVoiceClip = null;

    /// <summary>
    /// Hidden in the Inspector while survivedDaysNeeded is 0; a value set earlier still serializes.
    /// </summary>
    [SerializeField]
    [HideIfAttribute("survivedDaysNeeded", 0)]
    private bool objectiveUseEarlyCutscene = false;

    [SerializeField]
    [ShowIfAttribute("objectiveUseEarlyCutscene", true)]
    [GUIColor(0, 1, 0, 1)]
    private string earlyDialogTitleLocaleId;

    [SerializeField]
    [ShowIfAttribute("objectiveUseEarlyCutscene", true)]
    [GUIColor(0, 1, 0, 1)]
    private string earlyDialogContentLocaleId;

    [SerializeField]
    [ShowIfAttribute("objectiveUseEarlyCutscene", true)]
    [GUIColor(0, 1, 0, 1)]
    public Cutscene earlyVoiceClip = null;

    /// <summary>
    /// Quest that this objective blongs to.
    /// </summary>
    public Quest ParentQuest { get { return parentQuest; } }

    /// <summary>
    /// The id of this objective.
    /// </summary>
    public string ObjectiveId { get { return objectiveId; } }

    /// <summary>
    /// The description of the item used for Loot and Crafting type objectives.
    /// </summary>
    public string UiObjectiveDescriptionStringLocaleId { get { return uiObjectiveDescriptionStringLocaleId; } }

    /// <summary>
    /// The number of in game days that need to pass to start this objective.
    /// </summary>
    public int SurvivedDaysNeeded { get { return survivedDaysNeeded; } }

    /// <summary>
    /// Pings that are shown when the objective is active.
    /// </summary>
    public List<QuestObjectivePing> ObjectivePings { get { return objectivePings; } }

    /// <summary>
    /// The kind of objective that this is.
    /// </summary>
    public ObjectiveType ObjectiveKind { get { return objectiveKind; } }

    /// <summary>
    /// The list of items required if an objective is Loot type.
    /// </summary>
    public List<EquipmentItemStack> LootRequirement { get { return lootRequirement; } }

    /// <summary>
    /// Will the UI show this loot objective to the player.
    /// </summary>
    public bool LootShowInUI { get { return lootShowInUI; } }

    /// <summary>
    /// The item that is required to be crafted if an objective is Craft type.
    /// </summary>
    public CraftingRecipe CraftRequirement { get { return craftRequirement; } }

    /// <summary>
    /// Will the UI show this craft objective to the player.
    /// </summary>
    public bool CraftShowInUI { get { return craftShowInUI; } }

    /// <summary>
    /// The id of the location if an objective is a Location Trigger type.
    /// </summary>
    public string LocationId { get { return locationId; } }

    /// <summary>
    /// The glue for finding specific logics in the event they are triggered.
    /// if an objective is an Action Trigger type.
    /// </summary>
    public string TriggerId { get { return triggerId; } }

    /// <summary>
    /// The amount of in game hours to wait for the objective to finish if it's a wait time type objective.
    /// </summary>
    public int WaitHours { get { return waitHours; } }

    /// <summary>
    /// Bool for playing a starting cutscene when the objectives starts.
    /// </summary>
    public bool ObjectiveUseStartingCutscene { get { return objectiveUseStartingCutscene; } }

    /// <summary>
    /// Bool for playing an ending cutscene when the objectives end.
    /// </summary>
    public bool ObjectiveUseEndingCutscene { get { return objectiveUseEndingCutscene; } }

    /// <summary>
    /// Bool for playing a fail cutscene when an objective didn't end before a set date.
    /// </summary>
    public bool ObjectiveUseEarlyCutscene { get { return objectiveUseEarlyCutscene; } }

    /// <summary>
    /// Flag for revealing a new discoverable location if this objective is completed.
    /// </summary>
    public bool OnCompleteRevealLocation { get { return onCompleteRevealLocation; } }

    /// <summary>
    /// Flag for discovering a location if this objective is completed.
    /// </summary>
    public bool OnCompleteDiscoverLocation { get { return onCompleteDiscoverLocation; } }

    /// <summary>
    /// The location to reveal or discover if a flag is set.
    /// </summary>
    public string OnCompleteLocation { get { return onCompleteLocation; } }

    /// <summary>
    /// The weather condition profile which to transition to on complete of the objective.
    /// </summary>
    public EnvironmentWeatherConditionProfile OnCompleteWeatherSwitch
    {
        // Setting this changes the shared asset, so every runtime wrapper of this objective reads
        // the new profile.
        get { return onCompleteWeatherSwitch; }
        set { onCompleteWeatherSwitch = value; }
    }

    /// <summary>
    /// Flag for drawing the credits and ending the game on completion.
    /// </summary>
    public bool IsGameEnding { get { return isGameEnding; } set { isGameEnding = value; } }

    /// <summary>
    /// The events that this objective triggers when started
    /// </summary>
    public List<string> OnStartEvents { get { return onStartEvents; } set { onStartEvents = value; } }

    /// <summary>
    /// What location open state needs to be to enable this objective to start
    /// </summary>
    public string RequiredLocationRevealed { get { return requiredLocationRevealed; } set { requiredLocationRevealed = value; } }

    /// <summary>
    /// Title of the cutscene that pops up during the early fail state.
    /// </summary>
    public string EarlyDialogTitleLocaleId { get { return earlyDialogTitleLocaleId; } set { earlyDialogTitleLocaleId = value; } }

    /// <summary>
    /// Text of the cutscene that pops up during the early fail state.
    /// </summary>
    public string EarlyDialogContentLocaleId { get { return earlyDialogContentLocaleId; } set { earlyDialogContentLocaleId = value; } }

    /// <summary>
    /// Title of the cutscene that pops up during the ending of the objective.
    /// </summary>
    public string EndingDialogTitleLocaleId { get { return endingDialogTitleLocaleId; } set { endingDialogTitleLocaleId = value; } }

    /// <summary>
    /// Text of the cutscene that pops up during the ending of the objective.
    /// </summary>
    public string EndingDialogContentLocaleId { get { return endingDialogContentLocaleId; } set { endingDialogContentLocaleId = value; } }

    /// <summary>
    /// Title of the cutscene that pops up during the starting of the objective.
    /// </summary>
    public string StartingDialogTitleLocaleId { get { return startingDialogTitleLocaleId; } set { startingDialogTitleLocaleId = value; } }

    /// <summary>
    /// Text of the cutscene that pops up during the starting of the objective.
    /// </summary>
    public string StartingDialogContentLocaleId { get { return startingDialogContentLocaleId; } set { startingDialogContentLocaleId = value; } }

    /// <summary>
    /// The key binding or tutorial popup to show when starting the objective.
    /// </summary>
    public string OnStartTutorialPopup { get { return onStartTutorialPopup; } set { onStartTutorialPopup = value; } }


    /// <summary>
    /// The various types of objectives that can be added to a quest.
    /// </summary>
    public enum ObjectiveType
    {
        /// <summary>
        /// GetLoot, CollectResource and Deliver are aliases with Loot's value. They compare equal
        /// to Loot, and a switch cannot list them as separate cases.
        /// </summary>
        Loot, LocationTrigger, ActionTrigger, Craft, WaitTime, GetLoot = Loot, CollectResource = Loot, Deliver = Loot
    }

    /// <summary>
    /// A serializable class wrapping up an ObjectivePing for convenience.
    /// </summary>
    [Serializable]
    public class QuestObjectivePing
    {
        /// <summary>
        /// When true, the position is read from targetWorldTransform on every ping request, so that
        /// transform must be assigned.
        /// </summary>
        [SerializeField]
        public bool useTransform = false;

        /// <summary>
        /// The absolute map position of the ping.
        /// </summary>
        [SerializeField]
        [HideIfAttribute("useTransform", true)]
        public Vector3 targetWorldPosition;

        /// <summary>
        /// The transform to track the objective ping at.
        /// </summary>
        [SerializeField]
        [ShowIfAttribute("useTransform", true)]
        public Transform targetWorldTransform;
    }
}
