/*
 * Defines one affliction as a ScriptableObject asset, created from the
 * MelleLio/Character/Affliction menu. It holds the affliction's identity and UI data, difficulty
 * gating, treatments and equipment immunity, together with the actions and stat modifiers it
 * carries. Its kind decides which settings apply. Passive and active kinds use recovery, stat
 * modifiers and a treated action; active ones add a repeating update action and interval; risk
 * ones use the risk level, the enforcement rules and a final affliction. Odin ShowIf and HideIf
 * attributes show only the relevant groups in the inspector, but every group stays serialized.
 * Other code reads the data through properties, and the few setters write into the shared asset.
 */
using System.Collections.Generic;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace MelleLio.Game.Survivor.Health
{
    [System.Serializable, HideMonoScript]
    [CreateAssetMenu(fileName = "Affliction.asset", menuName = "MelleLio/Character/Affliction", order = 400)]
    public class Affliction : ScriptableObject
    {
        #region Marshalling
        /// <summary>
        /// Selects which inspector groups are visible: risk hides recovery, onlyOnce, stat
        /// modifiers and the treated action, and only afflictionActive shows the update settings.
        /// </summary>
        public enum afflictionType { afflictionPassive, afflictionActive, risk }
        public enum UpdateInterval { minute, hour }
        /// <summary>
        /// onlyMax is an alias with the same value as hourTreshould, so the two cannot be told
        /// apart once assigned or serialized, and the inspector hides the percent fields for both.
        /// </summary>
        public enum RiskEnforceType { hourTreshould, percentTreshold, onlyMax = hourTreshould }
        #endregion

        #region Values
        #region private base values
        /// <summary>
        /// Required, so the inspector reports an error until a bundle is assigned.
        /// </summary>
        [Title("Core Settings"),
        InfoBox("Stat Modifiers are used to afflict on the players stats. These should be used for the afflictions that have effects on health stats. Stat modifiers can be passive or active. \n " +
        " -  Passive stats are only applied once and can only affect stat caps and gain/loss in form of multiplier\n " +
        " -  Active stats are applied based on their own time interval (minute/hour/day) and can also affect the stat actual value. \n " +
        "CAUTION!! Using Active stats with caps and multipliers mean that the caps and multiplier will change every update interval!!!",
        InfoMessageType.Warning),
        InfoBox("The passive affliction's health actions are applied only once at their given event (OnEnable/OnTreating/OnTreated)", InfoMessageType.Warning),
        InfoBox("The active affliction's health actions are applied continously at a fixed interval (minute/hour/day). Use them to denote health actions that should repeat (i.e. for wellbeing etc)", InfoMessageType.Warning),
        InfoBox("DO NOT USE STAT EFFECTS ON ACTIVE HEALTH ACTIONS AS THEY WILL NOT SHOW IN UI AS CHEVRONS", InfoMessageType.Error)]
        [SerializeField, Required]
        private ActionBundle actionsDatabase;
        [SerializeField, Tooltip("The kind of affliction")]
        private afflictionType kind;
        [SerializeField, Tooltip("Severity defines the priority of the affliction in the UI stack and affects sorting"), Range(0,100)]
        private int severity;
        /// <summary>
        /// The inspector limits it to a value from 0 to 3.
        /// </summary>
        [SerializeField, MinValue(0), MaxValue(3)]
        private int minDifficulty;
        [SerializeField]
        private string difficultyToggle;
        
        /// <summary>
        /// Read-only in the inspector; the OnInspectorGUI attribute runs OnNameValueChanged while
        /// the field is drawn, and Required flags an empty value.
        /// </summary>
        [Title("General Settings")]
        [Tooltip("The identifier of the affliction.")]
        [SerializeField, ReadOnly,  OnInspectorGUI("OnNameValueChanged"), Required]
        private string id;
        /// <summary>
        /// When true, the inspector hides the display name, description and icon fields.
        /// </summary>
        [SerializeField]
        private bool uiHidden = false;
        [SerializeField, HideIf("uiHidden"), Tooltip("The display name of the affliction.")]
        private string uiNameStringLocaleId;
        [SerializeField, HideIf("uiHidden"), Tooltip("The display description of the affliction.")]
        private string uiDescriptionStringLocaleId;        
        [Tooltip("The display icon of the affliction.")]
        [SerializeField, PreviewField(ObjectFieldAlignment.Left), HideIf("uiHidden")]
        private Sprite uiIcon;
        [SerializeField]
        private List<Affliction> triggerBlockingAffliction;



        [Header("Session Tracking Settings")]
        [SerializeField]
        private string sessionManagerStatOnEnable;
        [SerializeField]
        private string sessionManagerStatOnCure;

        [Header("Equipment Immunity Settings")]
        [SerializeField]
        private bool useEquipmentImmunity;
        /// <summary>
        /// Pairs one equipment item with an immunity chance from 0 to 1; the list of these is shown
        /// only while useEquipmentImmunity is set.
        /// </summary>
        [System.Serializable]
        public class EquipmentImmunity
        {
            [SerializeField]
            public EquipmentItem equipmentItemReference;
            [SerializeField, Range(0f, 1f)]
            public float immunityChance;
        }
        [SerializeField, ShowIf("useEquipmentImmunity"), Indent]
        private List<EquipmentImmunity> equipmentImmunityList;


        [Header("Treatment Settings")]
        [SerializeField, OnInspectorGUI("treatmentGUI")]
        private List<AfflictionTreatment> treatment;

        #endregion
        #region passive
        [Title("Passive Affliction Settings")]

        [SerializeField, HideIf("kind", afflictionType.risk)]
        private int recoveryDuration;        
        [SerializeField, HideIf("kind", afflictionType.risk)]
        private bool onlyOnce;
        /// <summary>
        /// The inspector hides the add button and routes removal through RemoveStatModifierBundle;
        /// the list is hidden for risk afflictions.
        /// </summary>
        [SerializeField, HideIf("kind", afflictionType.risk), InlineEditor, HorizontalGroup("statModifiersGroup"), ListDrawerSettings(HideAddButton = true, CustomRemoveElementFunction = "RemoveStatModifierBundle")]
        private List<StatModifier> statModifiers;
        /// <summary>
        /// Unlike the passive fields around it, this action is shown for every kind, risk included.
        /// </summary>
        [Space, SerializeField, InlineEditor, HorizontalGroup("onEnableGroup")]
        private Action actionOnEnable;
        [SerializeField, HideIf("kind", afflictionType.risk), InlineEditor, HorizontalGroup("onTreatedGroup")]
        private Action actionOnTreated;
        #endregion
        #region active
        [Title("Active Affliction Settings")]

        [SerializeField, ShowIf("kind", afflictionType.afflictionActive), MinValue(1)]
        private int activeActionUpdateIntervalValue = 1;
        /// <summary>
        /// FormerlySerializedAs lets assets saved under the field names activeActionsInterval and
        /// actionOnUpdate load their values into these two fields.
        /// </summary>
        [SerializeField,FormerlySerializedAs("activeActionsInterval"), ShowIf("kind", afflictionType.afflictionActive)]
        private UpdateInterval activeActionUpdateInterval;
        [SerializeField,FormerlySerializedAs("actionOnUpdate"), ShowIf("kind", afflictionType.afflictionActive), InlineEditor, HorizontalGroup("onUpdateGroup")]
        private Action activeActionOnUpdate;

        #endregion
        #region risk        
        [Title("Risk Affliction Settings")]

        [SerializeField, ShowIf("kind", afflictionType.risk)]
        private float riskLevelStart;
        [SerializeField, ShowIf("kind", afflictionType.risk)]
        private float riskLevelIncreaseHourly;
        /// <summary>
        /// Hour-threshold settings, hidden when enforcement is by percent; they are still
        /// serialized, with defaults of 4 hours and true.
        /// </summary>
        [SerializeField, Indent, ShowIf("kind", afflictionType.risk), HideIf("riskEnforceKind", RiskEnforceType.percentTreshold)]
        private int riskEnforceHours = 4;
        [SerializeField, Indent, ShowIf("kind", afflictionType.risk), HideIf("riskEnforceKind", RiskEnforceType.percentTreshold)]
        private bool riskEnforceAtMax = true;
        /// <summary>
        /// Percent-threshold settings, hidden for hourTreshould and therefore also for its alias
        /// onlyMax; they default to 1 and 3.
        /// </summary>
        [SerializeField, Indent, ShowIf("kind", afflictionType.risk), HideIf("riskEnforceKind", RiskEnforceType.hourTreshould)]
        private float riskEnforcePercent = 1f;
        [SerializeField, Indent, ShowIf("kind", afflictionType.risk), HideIf("riskEnforceKind", RiskEnforceType.hourTreshould)]
        private int riskEnforcePercentTimeoutHours = 3;
        /// <summary>
        /// Chooses which of the two threshold groups above the inspector shows; when unset it holds
        /// hourTreshould, the enum's zero value.
        /// </summary>
        [SerializeField, ShowIf("kind", afflictionType.risk)]
        private RiskEnforceType riskEnforceKind;
        [SerializeField, ShowIf("kind", afflictionType.risk), ValidateInput("ValidateRiskTarget")]
        private Affliction finalAffliction;
        [SerializeField, ShowIf("kind", afflictionType.risk)]
        private List<Affliction> riskDiscardAfflictions;
        #endregion
        #endregion

        #region Public Values
        /// <summary>
        /// Read-only accessors over the serialized fields; ActiveActionsInterval and ActionOnUpdate
        /// read the activeActionUpdateInterval and activeActionOnUpdate fields.
        /// </summary>
        public ActionBundle ActionsDatabase { get => actionsDatabase; }
        public afflictionType Kind { get => kind; }
        public int Severity { get => severity; }
        public string Id { get => id; }
        public string UiNameStringLocaleId { get => uiNameStringLocaleId; }
        public string UiDescriptionStringLocaleId { get => uiDescriptionStringLocaleId; }
        public Sprite Icon { get => uiIcon; }
        public string SessionTrackingOnEnable { get => sessionManagerStatOnEnable; }
        public string SessionTrackingOnCure { get => sessionManagerStatOnCure; }        
        public List<AfflictionTreatment> Treatment { get => treatment; }
        public List<StatModifier> StatModifiers { get => statModifiers; }

        public Action ActionOnEnable { get => actionOnEnable; }
        public Action ActionOnTreated { get => actionOnTreated; }
        public Action ActionOnUpdate { get => activeActionOnUpdate; }
        public UpdateInterval ActiveActionsInterval { get => activeActionUpdateInterval; }
        
        
        public float RiskLevelStart { get => riskLevelStart; }
        public float RiskLevelIncreaseHourly { get => riskLevelIncreaseHourly; }
        public int RiskEnforceHours { get => riskEnforceHours; }
        public Affliction FinalAffliction { get => finalAffliction; }
        public List<Affliction> RiskDiscardAfflictions { get => riskDiscardAfflictions; }

        /// <summary>
        /// These setters write into the asset itself, which Unity shares with every object that
        /// references it, so a change made here is seen by all users of this affliction.
        /// </summary>
        public bool UseEquipmentImmunity { get => useEquipmentImmunity; set => useEquipmentImmunity = value; }
        public List<EquipmentImmunity> EquipmentImmunityList { get => equipmentImmunityList; set => equipmentImmunityList = value; }
        public int ActiveActionUpdateIntervalValue { get => activeActionUpdateIntervalValue; set => activeActionUpdateIntervalValue = value; }
        public bool OnlyOnce { get => onlyOnce; }
        public bool UiHidden { get => uiHidden; }
        public int RecoveryDuration { get => recoveryDuration; set => recoveryDuration = value; }
        public float RiskEnforcePercent { get => riskEnforcePercent; set => riskEnforcePercent = value; }
        /// <summary>
        /// Reads and writes riskEnforcePercentTimeoutHours.
        /// </summary>
        public int RiskEnforcePercentTimeout { get => riskEnforcePercentTimeoutHours; set => riskEnforcePercentTimeoutHours = value; }
        public RiskEnforceType RiskEnforceKind { get => riskEnforceKind; set => riskEnforceKind = value; }
        public bool RiskEnforceAtMax { get => riskEnforceAtMax; set => riskEnforceAtMax = value; }        
        public List<Affliction> TriggerBlockingAffliction { get => triggerBlockingAffliction; set => triggerBlockingAffliction = value; }
        public int MinDifficulty { get => minDifficulty; }
        public string DifficultyToggle { get => difficultyToggle; }

        #endregion
    }
}
