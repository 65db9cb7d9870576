/*
 * Defines one inventory item as a ScriptableObject asset that designers fill in through Odin
 * Inspector attributes. It holds every per-item setting: identity, backpack footprint, decay,
 * mending, fuel, weapon, clothing, food and upgrade values. Most values are exposed as read-only
 * properties, and a group of public get/set properties writes back into the shared asset. The
 * ItemType field and its sub-type enums decide two things: which inspector sections are drawn,
 * through ShowIf and ShowIfGroup, and how the IsClass overloads and CompareClassWith match items.
 * Player-facing names are stored as locale ids and are resolved through LocalizationManager each
 * time a name property is read.
 */
using System.Collections.Generic;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor.Health;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace MelleLio.Game.Survivor.Equipment {
    /// <summary>
    /// The Inventory/Item menu entry creates assets with the default file name equipmentitem.asset,
    /// and its negative order places it ahead of entries with higher order values. InlineEditor
    /// lets any field that references an item draw that item's full inspector inline, inside a box.
    /// </summary>
    [InlineEditor(InlineEditorObjectFieldModes.Boxed)]
    [CreateAssetMenu(fileName = "equipmentitem.asset", menuName = "Inventory/Item", order = -201)]
    public class EquipmentItem : ScriptableObject {

        #region "Private Data"

        [Title("Item Core", horizontalLine: true)]
        [OnInspectorGUI("OnInspectorUpdate")]
        [SerializeField] private string name;
        /// <summary>
        /// Required only makes Odin flag an empty value in the inspector; nothing in this class
        /// checks the id at runtime or compares it against other items.
        /// </summary>
        [SerializeField] [Required] string id;

        /// <summary>
        /// Top-level category. It decides which one of the four sub-type fields below is drawn and
        /// which one CompareClassWith reads. Unity stores enum fields as integers, so reordering
        /// ItemType members would change what saved assets mean.
        /// </summary>
        [SerializeField]
        private ItemType itemClass;

        [SerializeField]
        public BackpackCategory backpackDisplayCategory;

        /// <summary>
        /// The sub-type fields are only hidden, not reset, when itemClass changes, so an asset can
        /// keep a stale value. The IsClass overloads always test itemClass as well, which stops a
        /// leftover sub-type from matching on its own.
        /// </summary>
        [SerializeField]
        [ShowIf("itemClass", ItemType.Equipable)]
        [Indent(2)]
        private EquipableType itemEquipableClass;

        [SerializeField]
        [ShowIf("itemClass", ItemType.Consumable)]
        [Indent(2)]
        private ConsumableSubType itemConsumableClass;

        [SerializeField]
        [ShowIf("itemClass", ItemType.Ammo)]
        [Indent(2)]
        private AmmoType itemAmmoClass;

        [SerializeField]
        [ShowIf("itemClass", ItemType.Crafting)]
        [Indent(2)]
        private CraftingSubType itemCraftingClass;

        [SerializeField]
        public string onLootTrackingProp;

        /// <summary>
        /// Drawn only when itemClass is MultiItem. CompareClassWith has no MultiItem branch, so the
        /// list has no effect on class matching.
        /// </summary>
        [SerializeField]
        [ShowIf("itemClass", ItemType.MultiItem)]
        [Indent(2)]
        public List<EquipmentItemStack> multiItemYields;

        /// <summary>
        /// Backpack footprint on each axis, defaulting to a single 1 by 1 cell. Neither axis is
        /// clamped here, so zero or negative sizes are stored exactly as entered.
        /// </summary>
        [SerializeField]
        public int backpackSizeX = 1;
        [SerializeField]
        public int backpackSizeY = 1;
        /// <summary>
        /// FormerlySerializedAs lets Unity load data saved under the field name prefab into this
        /// list.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("prefab")]
        private List<GameObject> prefabWorldspace;
        [SerializeField]
        private bool dropable = true;

        /// <summary>
        /// Title opens a new inspector section from this field on. FormerlySerializedAs maps data
        /// saved under the name icon onto this field.
        /// </summary>
        [Title("UI Settings", horizontalLine: true)]
        [SerializeField]
        [FormerlySerializedAs("icon")]
        [Required]
        private Sprite uiDisplayIcon;

        [SerializeField]
        public Sprite uiDraggableSprite;

        /// <summary>
        /// Holds a locale id, not display text. UiNameString passes it to
        /// LocalizationManager.GetString on every read, and ValidateLocales runs while the
        /// inspector draws this field.
        /// </summary>
        [SerializeField]
        [Required]
        [OnInspectorGUI("ValidateLocales")]
        private string uiNameStringLocaleId;
        [SerializeField]
        private bool useJournalEntry;
        /// <summary>
        /// This flag only controls whether the next two fields are drawn. UiNameUnrevealed resolves
        /// uiNameUnrevealedLocaleId whatever this flag is set to.
        /// </summary>
        [SerializeField]
        private bool useDescriptionRevealing;
        [SerializeField]
        [ShowIf("useDescriptionRevealing", true)]
        private string uiNameUnrevealedLocaleId;
        [SerializeField]
        [ShowIf("useDescriptionRevealing", true)]
        private EquipmentItem uiNameUnrevealedCheckOther;

        /// <summary>
        /// Unity's Range only limits the inspector slider to 0 through 15 kg. Values assigned from
        /// code are not clamped.
        /// </summary>
        [Title("Instance Settings", horizontalLine: true)]
        [Range(0.0f, 15.0f)]
        [SerializeField]
        [SuffixLabel("Kg")]
        private float weight;
        /// <summary>
        /// Plain flags read through Stackable and Placeable. This class attaches no inspector
        /// conditions to them.
        /// </summary>
        [SerializeField]
        private bool stackable;
        [SerializeField]
        private bool placeable;
        [SerializeField]
        private List<EquipmentItem> blueprintsYield;

        /// <summary>
        /// These three fields are drawn only while hasCondition is true. Odin looks the member up
        /// by name when it draws the inspector, so hasCondition being declared near the end of the
        /// class does not matter.
        /// </summary>
        [Space]
        [SerializeField]
        [Indent(2)]
        [GUIColor(1, 1, 0f, 1)]
        [ShowIf("hasCondition", true)]
        [Sirenix.OdinInspector.SuffixLabel("% Per use")]
        private float decayRateInUseOutside;

        /// <summary>
        /// The label reads as hours, so this value and the per-use rate above are in different
        /// units.
        /// </summary>
        [SerializeField]
        [Indent(2)]
        [GUIColor(0.2f, 1, 0f, 1)]
        [ShowIf("hasCondition", true)]
        [Sirenix.OdinInspector.SuffixLabel("Hours to decay")]
        private float decayRatePassiveOutside;

        [SerializeField]
        [Indent(2)]
        [GUIColor(0.2f, 1, 0f, 1)]
        [ShowIf("hasCondition", true)]
        private AudioClip brokenAudioClip;

        [SerializeField]
        private bool hasWetness;

        [SerializeField]
        private bool hasTemperature;
        /// <summary>
        /// Shown only with hasTemperature. The default of 1 leaves a multiplied quantity unchanged,
        /// while 2 would double it.
        /// </summary>
        [SerializeField]
        [ShowIf("hasTemperature", true)]
        [Indent(2)]
        [Sirenix.OdinInspector.SuffixLabel("Multiplier")]
        private float temperatureDropSpeed = 1;

        [SerializeField]
        private bool hasScent;
        /// <summary>
        /// Limited to 0 through 1 in the inspector and drawn only when hasScent is set. HasScent
        /// and ScentValue expose the two values separately.
        /// </summary>
        [SerializeField]
        [ShowIf("hasScent", true)]
        [Range(0.0f, 1.0f)]
        [Indent(2)]
        [Sirenix.OdinInspector.SuffixLabel("%")]
        private float scentValue;

        [Title("Mending Settings", horizontalLine: false, bold: true)]
        [SerializeField]
        private bool mendingPossible;
        /// <summary>
        /// Default of 1 with a percent label and no range limit. MendingValue exposes it unchanged.
        /// </summary>
        [SerializeField]
        [ShowIf("mendingPossible", true)]
        [Indent(2)]
        [Sirenix.OdinInspector.SuffixLabel("%")]
        private float mendingValue = 1;
        [SerializeField]
        [ShowIf("mendingPossible", true)]
        [Indent(2)]
        private string mendingQuestTrigger;
        /// <summary>
        /// Whole minutes, defaulting to 30. An int field cannot hold fractional minutes.
        /// </summary>
        [SerializeField]
        [ShowIf("mendingPossible", true)]
        [Indent(2)]
        [Sirenix.OdinInspector.SuffixLabel("Minutes")]
        private int mendingTime = 30;
        /// <summary>
        /// Mending, salvaging and multi-item lists all use EquipmentItemStack entries. They are
        /// exposed as the same List instances, so callers that modify them change the asset.
        /// </summary>
        [SerializeField]
        [ShowIf("mendingPossible", true)]
        [Indent(2)]
        private List<EquipmentItemStack> mendingMaterials;

        [Title("Salvaging Settings", horizontalLine: false, bold: true)]
        [SerializeField]
        private bool salvagingPossible;
        [SerializeField]
        [ShowIf("salvagingPossible", true)]
        [Indent(2)]
        private List<EquipmentItemStack> salvagingResults;
        [SerializeField]
        [ShowIf("salvagingPossible", true)]
        [Indent(2)]
        public AudioClip harvestAudioClip;


        [Title("Burning Fuel Settings", horizontalLine: false, bold: true)]
        [SerializeField]
        private bool burningPossible;
        /// <summary>
        /// Default of 1 is the top of its 0 to 1 range, which the label shows as 100%.
        /// </summary>
        [SerializeField]
        [ShowIf("burningPossible", true)]
        [Range(0.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("%")]
        [Indent(2)]
        private float burningTimeRestored = 1;

        [Title("Burning Starter Settings", horizontalLine: false, bold: true)]
        [SerializeField]
        private bool fireStartingPossible;
        /// <summary>
        /// Both fire-starting values are limited to 0 through 1 in the inspector and drawn only
        /// while fireStartingPossible is set. Only fireStartingBonus has a read-only property;
        /// stamina is exposed through a get/set property further down.
        /// </summary>
        [SerializeField]
        [ShowIf("fireStartingPossible", true)]
        [Range(0.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("% Added")]
        [Indent(2)]
        [FormerlySerializedAs("startingChanceBonus")]
        private float fireStartingBonus;
        [SerializeField]
        [ShowIf("fireStartingPossible", true)]
        [Range(0.0f, 1.0f)]
        [Indent(2)]
        [FormerlySerializedAs("startingChanceBonus")]
        private float fireStartingStamina;

        /// <summary>
        /// The first ShowIfGroup, with MemberName itemClass and Value Equipable, defines the
        /// Equipables group, and later fields that name only Equipables share that condition. With
        /// MinMaxSlider, x is the low end and y the high end, so the default spans 0.9 to 1.
        /// </summary>
        [Title("Equipable Settings")]
        [ShowIfGroup("Equipables", MemberName = "itemClass", Value = ItemType.Equipable)]
        [MinMaxSlider(0, 1, true)]
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [SuffixLabel("%")]
        private Vector2 startingCondition = new Vector2(0.9f, 1f);
        /// <summary>
        /// ValueDropdown builds its choices from AnimatorClassPicker, so the stored int is whatever
        /// value that picker offers. The field is hidden for Clothing.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ValueDropdown("AnimatorClassPicker")]
        [HideIf("itemEquipableClass", EquipmentItem.EquipableType.Clothing)]
        private int animatorClass;
        /// <summary>
        /// Header draws a caption above this field; both wellbeing actions are exposed read-only.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [Header("Wellbeing Integration")]
        private WellbeingAction onDecayedWellbeingAction;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        private WellbeingAction onWetWellbeingAction;

        [Title("Upgrade Settings", horizontalLine: false, bold: true)]
        [ShowIfGroup("Equipables")]
        [SerializeField]
        private bool useUpgrades;
        /// <summary>
        /// AlwaysAddDefaultValue makes the add button append a default, null entry rather than
        /// prompting, so code reading UpgradesWhitelist can meet null items.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("useUpgrades", true)]
        [Indent(2)]
        [ListDrawerSettings(AlwaysAddDefaultValue = true)]
        private List<EquipmentItem> upgradesWhitelist;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        private bool canEquip = false;
        /// <summary>
        /// Drawn only when canEquip is true. Its choices come from EquipableClassPicker, and it
        /// stays serialized when hidden.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("canEquip", true)]
        [ValueDropdown("EquipableClassPicker")]
        private string equipmentSlotId;
        /// <summary>
        /// Ranged-only fields are still stored for other item classes. The inspector hides them but
        /// keeps whatever values they last had.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        private EquipmentItem gunAmmoRequirement;
        /// <summary>
        /// Whole bullets, defaulting to 7. ammoMagazineSizeUpgrade on upgrade items is also an int.
        /// </summary>
        [Title("Ranged Settings", horizontalLine: false, bold: true)]
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        [SuffixLabel("Bullets")]
        private int gunAmmoMagazineSize = 7;
        /// <summary>
        /// Each handling multiplier defaults to 1, which leaves a multiplied value as it is; 0.5
        /// would halve it.
        /// </summary>
        [Header("Handling")]
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        [SuffixLabel("Multiplier")]
        private float gunHandlingReloadSpeed = 1;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        [SuffixLabel("Multiplier")]
        private float gunHandlingAimSpeed = 1;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        [SuffixLabel("Multiplier")]
        private float gunHandlingShootSpeed = 1;
        /// <summary>
        /// Damage and bleed chance are limited to 0 through 1 in the inspector and labelled as
        /// percentages.
        /// </summary>
        [Header("Projectiles")]
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        [Range(0.0f, 1.0f)]
        [SuffixLabel("%")]
        private float gunProjectileDamage;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        [Range(0.0f, 1.0f)]
        [SuffixLabel("%")]
        private float gunProjectileBleedChance;
        /// <summary>
        /// Hidden whenever gunProjectileShrapnel is true, but the stored value, default true, is
        /// still serialized and still returned by GunProjectileDestroyOnInpact.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        [HideIf("gunProjectileShrapnel", true)]
        private bool gunProjectileDestroyOnInpact = true;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        private bool gunProjectileShrapnel;
        /// <summary>
        /// The shrapnel radius fields depend only on the Ranged sub-type, not on
        /// gunProjectileShrapnel. They have no read-only property, only get/set properties further
        /// down.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        [Indent(1)]
        private float gunProjectileShrapnelMaxRadius;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        [Indent(1)]
        private float gunProjectileShrapnelRadiusFallOff;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        private GameObject gunProjectileEndOfLifeParticles;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        private GameObject gunProjectilePrefab;
        /// <summary>
        /// The physics values have no range limits or unit labels here, so their scale is set by
        /// whatever code reads them.
        /// </summary>
        [Header("Projectiles Physics")]
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        private float gunProjectileRange;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        private float gunProjectileVelocity;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        private float gunProjectileDrop;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        private float gunProjectileWindEffect;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        private float gunProjectileSpread;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        private float gunProjectileSpreadHip;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        private bool isBow;

        /// <summary>
        /// A min/max pair: the default means a hit rolls somewhere in 0.1 to 0.4 if callers use the
        /// two ends that way. It is hidden for Clothing, for Ranged, and whenever toolNoMelee is
        /// true. Damage exposes the raw Vector2.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [HideIf("itemEquipableClass", EquipmentItem.EquipableType.Clothing)]
        [HideIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        [HideIf("toolNoMelee")]
        [MinMaxSlider(0, 1, true)]
        [SuffixLabel("%")]
        private Vector2 damage = new Vector2(0.1f, 0.4f);
        /// <summary>
        /// Setting toolNoMelee hides the damage pair above and the spear, throw, bleed and
        /// attack-speed fields below. None of them are cleared.
        /// </summary>
        [Title("Melee Settings", horizontalLine: false, bold: true)]
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [HideIf("itemEquipableClass", EquipmentItem.EquipableType.Clothing)]
        [HideIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        private bool toolNoMelee;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [HideIf("itemEquipableClass", EquipmentItem.EquipableType.Clothing)]
        [HideIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        [HideIf("toolNoMelee")]
        private bool isSpear;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [HideIf("itemEquipableClass", EquipmentItem.EquipableType.Clothing)]
        [HideIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        [HideIf("toolNoMelee")]
        private bool isThrowable;
        [SerializeField]
        [Range(0.0f, 1.0f)]
        [ShowIfGroup("Equipables")]
        [HideIf("itemEquipableClass", EquipmentItem.EquipableType.Clothing)]
        [HideIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        [HideIf("toolNoMelee")]
        [Sirenix.OdinInspector.SuffixLabel("%")]
        private float damageBleedingChance;
        /// <summary>
        /// Percent-labelled but without a Range limit, unlike the bleed chance above it.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [HideIf("itemEquipableClass", EquipmentItem.EquipableType.Clothing)]
        [HideIf("itemEquipableClass", EquipmentItem.EquipableType.Ranged)]
        [HideIf("toolNoMelee")]
        [Sirenix.OdinInspector.SuffixLabel("%")]
        private float meleeAttackSpeed;

        /// <summary>
        /// Labelled in Celsius with no range limit. Clothing upgrades hold their own
        /// coldProofnessUpgrade value as a percentage.
        /// </summary>
        [Title("Clothing Settings", horizontalLine: false, bold: true)]
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Clothing)]
        [Sirenix.OdinInspector.SuffixLabel("Celsius")]
        private float coldProofness = 0;
        /// <summary>
        /// A range of -1 through 1 allows clothing to carry a penalty as well as a bonus. -0.2 is
        /// shown as -20%.
        /// </summary>
        [SerializeField]
        [Range(-1.0f, 1.0f)]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Clothing)]
        [Sirenix.OdinInspector.SuffixLabel("%")]
        private float protectionBonus = 0;
        [SerializeField]
        [Range(-1.0f, 1.0f)]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Clothing)]
        [Sirenix.OdinInspector.SuffixLabel("%")]
        private float sprintBonus;
        /// <summary>
        /// With the per-day label, the default 0.04 covers a full 0 to 1 range in 25 days. The rack
        /// rate of 0.06 covers it in about 17 days.
        /// </summary>
        [Header("Drying settings")]
        [SerializeField]
        [Range(0, 1)]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Clothing)]
        [Sirenix.OdinInspector.SuffixLabel("% Per day")]
        private float drySpeed = 0.04f;
        /// <summary>
        /// Drawn only while allowDryingRack is true. DrySpeedRack returns the stored value whatever
        /// that flag is set to.
        /// </summary>
        [SerializeField]
        [ShowIf("allowDryingRack", true)]
        [Range(0, 1)]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Clothing)]
        [Sirenix.OdinInspector.SuffixLabel("% Per day")]
        private float drySpeedRack = 0.06f;
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Clothing)]
        private bool allowDryingRack = false;

        /// <summary>
        /// This ShowIfGroup, with MemberName itemClass and Value Consumable, defines the
        /// Consumables group that the later food fields join by name alone.
        /// </summary>
        [Title("Consumables Settings")]
        [SerializeField]
        [ShowIfGroup("Consumables", MemberName = "itemClass", Value = ItemType.Consumable)]
        public EquipmentItem residue;
        /// <summary>
        /// Unity serializes this public list even without SerializeField. Because it carries no
        /// group attribute, it is drawn for every item class.
        /// </summary>
        public List<EquipmentItem> allowedContainers;
        /// <summary>
        /// MinValue("weight") makes Odin keep this at least equal to weight in the inspector; with
        /// weight 0.5, anything below 0.5 is rejected there. Code can still assign lower values.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [Space]
        [MinValue("weight")]
        public float weightRandomMax;
        /// <summary>
        /// The restore values span -1 through 1, so a consumable can remove calories, hydration,
        /// wellbeing or energy as well as add them.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [Space]
        [Range(-1, 1)]
        public float caloriesRestore;
        /// <summary>
        /// Enum stored as an integer; Fixed is member 0 and is therefore the default.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [Indent(1)]
        public CalorieRestoreMode caloriesRestoreMode;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [Space]
        [Range(-1, 1)]
        public float hydrationRestore;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [Range(-1, 1)]
        public float wellbeingRestore;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [Range(-1, 1)]
        public float energyRestore;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        public Action actionOnConsume;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        public AudioClip soundOnConsume;

        /// <summary>
        /// The raw, decayed and burned blocks each repeat the restore values under their own flag.
        /// Which block applies is not decided in this class.
        /// </summary>
        [Header("Raw Food Settings")]
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [GUIColor(1, 1, 0f, 1)]
        public bool foodAllowRawStats;
        /// <summary>
        /// Limited to 0 through 1 in the inspector, default 0. It is drawn only while
        /// foodAllowRawStats is set.
        /// </summary>
        [SerializeField]
        [Indent(1)]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowRawStats", true)]
        [Range(0.0f, 1.0f)]
        [GUIColor(1, 1, 0f, 1)]
        public float foodRawCookingTreshold = 0.0f;
        /// <summary>
        /// Raw, decayed and burned name fields hold locale ids. The matching properties pass them
        /// to LocalizationManager.GetString on every read.
        /// </summary>
        [SerializeField]
        [Indent(1)]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowRawStats", true)]
        [GUIColor(1, 1, 0f, 1)]
        private string foodRawNameString;
        [SerializeField]
        [Space]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowRawStats", true)]
        [GUIColor(1, 1, 0f, 1)]
        public float foodRawHoursToDecay;
        [SerializeField]
        [Space]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowRawStats", true)]
        [Range(-1, 1)]
        [GUIColor(1, 1, 0f, 1)]
        public float foodRawCalorieRestore;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowRawStats", true)]
        [Range(-1, 1)]
        [GUIColor(1, 1, 0f, 1)]
        public float foodRawHydration;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowRawStats", true)]
        [Range(-1, 1)]
        [GUIColor(1, 1, 0f, 1)]
        public float foodRawWellbeing;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowRawStats", true)]
        [Range(-1, 1)]
        [GUIColor(1, 1, 0f, 1)]
        public float foodRawEnergy;
        /// <summary>
        /// Kept private but exposed with both a getter and a setter through FoodRawInfectionRisk.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowRawStats", true)]
        [GUIColor(1, 1, 0f, 1)]
        private Affliction foodRawInfectionRisk;

        [Header("Decayed Food Settings")]
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [GUIColor(1, 0.65f, 0f, 1)]
        private bool foodAllowDecayedStats;
        /// <summary>
        /// Default of 0.1 in a 0 to 1 range, exposed as FoodDecayedConditionTreshold; the
        /// comparison against it is made outside this class.
        /// </summary>
        [SerializeField]
        [Indent(1)]
        [GUIColor(1, 0.65f, 0f, 1)]
        [Range(0.0f, 1.0f)]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowDecayedStats", true)]
        private float foodDecayedConditionTreshold = 0.1f;
        [SerializeField]
        [Indent(1)]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowDecayedStats", true)]
        [GUIColor(1, 0.65f, 0f, 1)]
        private bool foodDecayedCantConsume;
        [SerializeField]
        [Indent(1)]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowDecayedStats", true)]
        [GUIColor(1, 0.65f, 0f, 1)]
        private string foodDecayedNameString;
        /// <summary>
        /// Carries an extra ShowIf on the Herb sub-type besides the decayed-stats flag.
        /// </summary>
        [SerializeField]
        [Indent(1)]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowDecayedStats", true)]
        [GUIColor(1, 0.65f, 0f, 1)]
        [ShowIf("itemConsumableClass", ConsumableSubType.Herb)]
        private string foodDecayedUnrevealedNameString;
        [SerializeField]
        [Space]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowDecayedStats", true)]
        [Range(-1, 1)]
        [GUIColor(1, 0.65f, 0f, 1)]
        public float foodDecayedCalorieRestore;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowDecayedStats", true)]
        [Range(-1, 1)]
        [GUIColor(1, 0.65f, 0f, 1)]
        public float foodDecayedHydration;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowDecayedStats", true)]
        [Range(-1, 1)]
        [GUIColor(1, 0.65f, 0f, 1)]
        public float foodDecayedWellbeing;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowDecayedStats", true)]
        [Range(-1, 1)]
        [GUIColor(1, 0.65f, 0f, 1)]
        public float foodDecayedEnergy;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("foodAllowDecayedStats", true)]
        [GUIColor(1, 0.65f, 0f, 1)]
        public Affliction foodDecayedInfectionRisk;

        /// <summary>
        /// Burned-food fields carry three conditions besides the Consumables group: allowCooking,
        /// the Food sub-type, and, for the values, foodAllowBurnedStats.
        /// </summary>
        [Header("Burned Food Settings")]
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("allowCooking", true)]
        [ShowIf("itemConsumableClass", ConsumableSubType.Food)]
        [GUIColor(1, 0.3f, 0f, 1)]
        private bool foodAllowBurnedStats;
        [SerializeField]
        [Indent(1)]
        [ShowIfGroup("Consumables")]
        [ShowIf("allowCooking", true)]
        [ShowIf("itemConsumableClass", ConsumableSubType.Food)]
        [Range(0.0f, 1.0f)]
        [GUIColor(1, 0.3f, 0f, 1)]
        [ShowIf("foodAllowBurnedStats", true)]
        public float foodBurnedCookingTreshold;
        [SerializeField]
        [Indent(1)]
        [ShowIfGroup("Consumables")]
        [ShowIf("allowCooking", true)]
        [ShowIf("itemConsumableClass", ConsumableSubType.Food)]
        [ShowIf("foodAllowBurnedStats", true)]
        [GUIColor(1, 0.3f, 0f, 1)]
        private string foodBurnedNameString;
        [SerializeField]
        [Space]
        [ShowIfGroup("Consumables")]
        [ShowIf("allowCooking", true)]
        [ShowIf("itemConsumableClass", ConsumableSubType.Food)]
        [ShowIf("foodAllowBurnedStats", true)]
        [GUIColor(1, 0.3f, 0f, 1)]
        public float foodBurnedHoursToDecay;
        [SerializeField]
        [Space]
        [ShowIfGroup("Consumables")]
        [ShowIf("allowCooking", true)]
        [ShowIf("itemConsumableClass", ConsumableSubType.Food)]
        [Range(-1, 1)]
        [ShowIf("foodAllowBurnedStats", true)]
        [GUIColor(1, 0.3f, 0f, 1)]
        public float foodBurnedCalorieRestore;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("allowCooking", true)]
        [ShowIf("itemConsumableClass", ConsumableSubType.Food)]
        [Range(-1, 1)]
        [ShowIf("foodAllowBurnedStats", true)]
        [GUIColor(1, 0.3f, 0f, 1)]
        public float foodBurnedHydration;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("allowCooking", true)]
        [ShowIf("itemConsumableClass", ConsumableSubType.Food)]
        [Range(-1, 1)]
        [ShowIf("foodAllowBurnedStats", true)]
        [GUIColor(1, 0.3f, 0f, 1)]
        public float foodBurnedWellbeing;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("allowCooking", true)]
        [ShowIf("itemConsumableClass", ConsumableSubType.Food)]
        [Range(-1, 1)]
        [ShowIf("foodAllowBurnedStats", true)]
        [GUIColor(1, 0.3f, 0f, 1)]
        public float foodBurnedEnergy;

        /// <summary>
        /// Read back unchanged through ConsumableOnConsumeSessionTrackingStat.
        /// </summary>
        [Header("Tracking Integration")]
        [SerializeField]
        [ShowIfGroup("Consumables")]
        private string consumableOnConsumeSessionTrackingStat;

        /// <summary>
        /// Warming settings are hidden for Herb, Medicine and Spice, and drawn only when
        /// hasTemperature is set. FoodWarmingAllowed exposes this flag.
        /// </summary>
        [Header("Warming Settings")]
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [HideIf("itemConsumableClass", ConsumableSubType.Herb)]
        [HideIf("itemConsumableClass", ConsumableSubType.Medicine)]
        [HideIf("itemConsumableClass", ConsumableSubType.Spice)]
        [ShowIf("hasTemperature", true)]
        [GUIColor(0, 1, 1, 1)]
        private bool foodAllowWarmingStats;
        /// <summary>
        /// Default threshold of 30 Celsius, returned unchanged by FoodWarmingTemperatureTreshold.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [HideIf("itemConsumableClass", ConsumableSubType.Herb)]
        [HideIf("itemConsumableClass", ConsumableSubType.Medicine)]
        [HideIf("itemConsumableClass", ConsumableSubType.Spice)]
        [ShowIf("hasTemperature", true)]
        [ShowIf("foodAllowWarmingStats", true)]
        [Indent(2)]
        [Sirenix.OdinInspector.SuffixLabel("Celsius")]
        [GUIColor(0, 1, 1, 1)]
        private float foodWarmingTemperatureTreshold = 30f;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [HideIf("itemConsumableClass", ConsumableSubType.Herb)]
        [HideIf("itemConsumableClass", ConsumableSubType.Medicine)]
        [HideIf("itemConsumableClass", ConsumableSubType.Spice)]
        [Indent(2)]
        [ShowIf("hasTemperature", true)]
        [ShowIf("foodAllowWarmingStats", true)]
        [GUIColor(0, 1, 1, 1)]
        private float foodWarmWarmthBonus = 0.1f;

        /// <summary>
        /// Declared before allowCooking but drawn only when it is set. The Header's leading spaces
        /// indent the caption in the inspector. The value is whole minutes per step, default 30.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("allowCooking", true)]
        [Indent(2)]
        [Header("          Cooking Settings")]
        [Sirenix.OdinInspector.SuffixLabel("Minutes")]
        private int cookingTimePerSub = 30;

        /// <summary>
        /// allowCooking gates the cooking-method flags, cookingTimePerSub and the burned-food
        /// block.
        /// </summary>
        [Title("Food Settings", horizontalLine: false, bold: true)]
        [SerializeField]
        [ShowIfGroup("Consumables")]
        private bool allowCooking;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("allowCooking", true)]
        [Indent(2)]
        private bool allowCookingOnFire = false;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("allowCooking", true)]
        [Indent(2)]
        private bool allowCookingOnPot = false;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("allowCooking", true)]
        [Indent(2)]
        private bool allowCookingOnFry;

        [SerializeField]
        [Header("Salting Settings")]
        [ShowIfGroup("Consumables")]
        [ShowIf("itemConsumableClass", ConsumableSubType.Food)]
        private bool saltingAllowed;
        /// <summary>
        /// A multiplier in 0 to 1, default 0.7, which scales a quantity of 10 down to 7. It is
        /// drawn only for Food with saltingAllowed set.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("itemConsumableClass", ConsumableSubType.Food)]
        [ShowIf("saltingAllowed", true)]
        [Indent(2)]
        [Range(0, 1)]
        [Sirenix.OdinInspector.SuffixLabel("Multiplier")]
        private float saltingDecayMultiplier = 0.7f;

        /// <summary>
        /// Poisonous has a read-only property, while poisonousAffliction is a public field and can
        /// be written directly.
        /// </summary>
        [Title("Herb Settings", horizontalLine: false, bold: true)]
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("itemConsumableClass", ConsumableSubType.Herb)]
        private bool poisonous;
        [SerializeField]
        [ShowIfGroup("Consumables")]
        [ShowIf("itemConsumableClass", ConsumableSubType.Herb)]
        public Affliction poisonousAffliction;

        /// <summary>
        /// This ShowIfGroup, with MemberName itemClass and Value Crafting, defines the Crafting
        /// group. The curing fields are drawn only for the Skin sub-type.
        /// </summary>
        [Title("Crafting Skin Settings", horizontalLine: false, bold: true)]
        [SerializeField]
        [ShowIfGroup("Crafting", MemberName = "itemClass", Value = ItemType.Crafting)]
        [ShowIf("itemCraftingClass", CraftingSubType.Skin)]
        [Range(0.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("% Per day")]
        private float curingSpeed = 0.04f;
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.Skin)]
        private EquipmentItem curingResultItem;
        /// <summary>
        /// Exposed as DryRackPrefab inside the Clothing property region, although the field is
        /// shown only for Skin crafting items.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.Skin)]
        private GameObject dryRackPrefab;

        /// <summary>
        /// Mobility upgrades allow -1 through 1, so an upgrade can subtract. Both mobility fields
        /// map data saved under mobilityUpgrade.
        /// </summary>
        [Title("Crafting Clothing Upgrade Settings", horizontalLine: false, bold: true)]
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.EquipableClothUpgrade)]
        [Range(-1.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("% Added")]
        [FormerlySerializedAs("mobilityUpgrade")]
        private float mobilitySnowUpgrade = 0.5f;
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.EquipableClothUpgrade)]
        [Range(-1.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("% Added")]
        [FormerlySerializedAs("mobilityUpgrade")]
        private float mobilitySolidUpgrade = 0.5f;
        [Space]
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.EquipableClothUpgrade)]
        [Range(0.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("% Added")]
        private float coldProofnessUpgrade;
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.EquipableClothUpgrade)]
        [Range(0.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("% Added")]
        private float windProofnessUpgrade;
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.EquipableClothUpgrade)]
        [Range(0.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("% Added")]
        private float waterProofnessUpgrade;
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.EquipableClothUpgrade)]
        [Range(0.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("% Added")]
        [Space]
        private float protectionBonusUpgrade;
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.EquipableClothUpgrade)]
        [Range(-1.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("% Added")]
        private float sprintBonusUpgrade;
        /// <summary>
        /// Unlike the fields around it, this one belongs to the Equipables group and is shown for
        /// Clothing items, not for cloth-upgrade crafting items.
        /// </summary>
        [SerializeField]
        [ShowIfGroup("Equipables")]
        [ShowIf("itemEquipableClass", EquipmentItem.EquipableType.Clothing)]
        [Range(-1.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("%")]
        private float slippingBonusUpgrade;

        /// <summary>
        /// An int with a percent label, unlike the float upgrade values that follow. It is exposed
        /// as AmmoMagazineSizeUpgrade.
        /// </summary>
        [Title("Crafting Rifle Upgrade Settings", horizontalLine: false, bold: true)]
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.EquipableRangedUpgrade)]
        [Sirenix.OdinInspector.SuffixLabel("% Added")]
        private int ammoMagazineSizeUpgrade;
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.EquipableRangedUpgrade)]
        [Range(0.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("% Added")]
        private float reloadSpeedUpgrade;
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.EquipableRangedUpgrade)]
        [Range(0.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("% Added")]
        private float aimSpeedUpgrade;
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.EquipableRangedUpgrade)]
        [Range(0.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("% Added")]
        private float shootSpeedUpgrade;
        /// <summary>
        /// The bullet-physics upgrades are each limited to 0 through 1 in the inspector and exposed
        /// read-only in the Crafting property region.
        /// </summary>
        [Header("Bullet Physics")]
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.EquipableRangedUpgrade)]
        [Range(0.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("% Added")]
        private float damageUpgrade;
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.EquipableRangedUpgrade)]
        [Range(0.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("% Added")]
        private float rangeUpgrade;
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.EquipableRangedUpgrade)]
        [Range(0.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("% Added")]
        private float dropUpgrade;
        [SerializeField]
        [ShowIfGroup("Crafting")]
        [ShowIf("itemCraftingClass", CraftingSubType.EquipableRangedUpgrade)]
        [Range(0.0f, 1.0f)]
        [Sirenix.OdinInspector.SuffixLabel("% Added")]
        private float spreadUpgrade;

        /// <summary>
        /// Defaults to true, so new items show the decay fields near the top of the inspector
        /// unless this is cleared.
        /// </summary>
        [Title("Runtime Stats Settings", horizontalLine: false, bold: true)]
        [SerializeField]
        private bool hasCondition = true;


        #endregion "Private Data"

        #region Public Properties

        public string Name => this.name;
        public string Id => this.id;
        public bool UseDescriptionRevealing { get => useDescriptionRevealing; }
        public List<GameObject> PrefabWorldspace => prefabWorldspace;
        public ItemType ItemClass => itemClass;
        public EquipableType ItemEquipableClass => itemEquipableClass;
        public ConsumableSubType ItemConsumableClass => itemConsumableClass;
        public AmmoType ItemAmmoClass => itemAmmoClass;
        public CraftingSubType ItemCraftingClass => itemCraftingClass;
        public Sprite UiDisplayIcon => uiDisplayIcon;
        /// <summary>
        /// Each name property calls LocalizationManager.GetString with its stored id on every read;
        /// nothing is cached in this class.
        /// </summary>
        public string UiNameString => LocalizationManager.GetString(uiNameStringLocaleId);
        public string UiNameUnrevealed => LocalizationManager.GetString(uiNameUnrevealedLocaleId);
        public string FoodRawNameString => LocalizationManager.GetString(foodRawNameString);
        public string FoodDecayedNameString => LocalizationManager.GetString(foodDecayedNameString);
        public string FoodBurnedNameString => LocalizationManager.GetString(foodBurnedNameString);
        public string FoodDecayedUnrevealedNameString => LocalizationManager.GetString(foodDecayedUnrevealedNameString);
        public float Weight => weight;
        public bool Dropable => dropable;
        public bool Stackable => stackable;
        public bool Placeable => placeable;
        public int AnimatorClass => animatorClass;

        public float DecayRateInUseOutside { get => decayRateInUseOutside; }
        public float DecayRatePassiveOutside { get => decayRatePassiveOutside; }

        public bool HasScent { get => hasScent; }
        public float ScentValue { get => scentValue; }
        public bool HasTemperature { get => hasTemperature; }
        public float TemperatureDropSpeed { get => temperatureDropSpeed; }
        public bool MendingPossible { get => mendingPossible; }
        public List<EquipmentItemStack> MendingMaterials { get => mendingMaterials; }
        public float MendingValue { get => mendingValue; }
        public int MendingTime { get => mendingTime; }
        public bool SalvagingPossible { get => salvagingPossible; }
        public List<EquipmentItemStack> SalvagingResults { get => salvagingResults; }
        public bool BurningPossible { get => burningPossible; }
        public bool FireStartingPossible { get => fireStartingPossible; }
        public float FireStartingBonus { get => fireStartingBonus; }
        /// <summary>
        /// Returns the raw min/max pair; picking a value between x and y is left to callers.
        /// </summary>
        public Vector2 StartingCondition { get => startingCondition; }
        public string EquipmentSlotId => equipmentSlotId;
        public bool UseUpgrades => useUpgrades;
        public List<EquipmentItem> UpgradesWhitelist => upgradesWhitelist;
        public WellbeingAction OnDecayedWellbeingAction => onDecayedWellbeingAction;
        public WellbeingAction OnWetWellbeingAction => onWetWellbeingAction;

        #region "Gun"
        public EquipmentItem GunAmmoRequirement => gunAmmoRequirement;
        public int GunAmmoMagazineSize => gunAmmoMagazineSize;
        public float GunHandlingReloadSpeed => gunHandlingReloadSpeed;
        public float GunHandlingAimSpeed => gunHandlingAimSpeed;
        public float GunHandlingShootSpeed => gunHandlingShootSpeed;
        public float GunProjectileDamage => gunProjectileDamage;
        public float GunProjectileBleedChance => gunProjectileBleedChance;
        public bool GunProjectileShrapnel => gunProjectileShrapnel;
        public bool GunProjectileDestroyOnInpact => gunProjectileDestroyOnInpact;
        public GameObject GunProjectileEndOfLifeParticles => gunProjectileEndOfLifeParticles;
        public float GunProjectileRange => gunProjectileRange;
        public float GunProjectileVelocity => gunProjectileVelocity;
        public float GunProjectileDrop => gunProjectileDrop;
        public float GunProjectileWindEffect => gunProjectileWindEffect;
        public float GunProjectileSpread => gunProjectileSpread;
        public float GunProjectileSpreadHip => gunProjectileSpreadHip;
        /// <summary>
        /// x holds the low end and y the high end of the melee damage pair.
        /// </summary>
        public Vector2 Damage => damage;
        public float DamageBleedingChance => damageBleedingChance;
        public bool IsSpear => isSpear;
        public bool IsThrowable => isThrowable;
        #endregion "Gun"

        #region Clothing
        public float ColdProofness => coldProofness;
        public float ProtectionBonus => protectionBonus;
        public float SprintBonus => sprintBonus;
        public float DrySpeed => drySpeed;
        public float DrySpeedRack => drySpeedRack;
        public GameObject DryRackPrefab => dryRackPrefab;
        #endregion "Clothing"

        #region Consumables
        public Action ConsumableOnConsumeHealthAction => null;
        public string ConsumableOnConsumeSessionTrackingStat => consumableOnConsumeSessionTrackingStat;

        public bool FoodAllowBurnedStats => foodAllowBurnedStats;
        public bool FoodAllowDecayedStats => foodAllowDecayedStats;
        public float FoodDecayedConditionTreshold => foodDecayedConditionTreshold;
        public bool FoodWarmingAllowed => foodAllowWarmingStats;
        public float FoodWarmingTemperatureTreshold => foodWarmingTemperatureTreshold;
        public bool AllowCooking => allowCooking;
        public bool AllowCookingOnFire => allowCookingOnFire;
        public bool AllowCookingOnPot => allowCookingOnPot;
        public bool AllowCookingOnFry => allowCookingOnFry;
        public int CookingTimePerSub => cookingTimePerSub;
        public bool SaltingAllowed => saltingAllowed;
        public float SaltingDecayMultiplier => saltingDecayMultiplier;
        public bool Poisonous => poisonous;
        #endregion Consumables

        #region Crafting
        public float CuringSpeed => curingSpeed;
        public EquipmentItem CuringResultItem => curingResultItem;
        public float MobilitySnowUpgrade => mobilitySnowUpgrade;
        public float MobilitySolidUpgrade => mobilitySolidUpgrade;
        public float ColdProofnessUpgrade => coldProofnessUpgrade;
        public float WindProofnessUpgrade => windProofnessUpgrade;
        public float WaterProofnessUpgrade => waterProofnessUpgrade;
        public float ProtectionBonusUpgrade => protectionBonusUpgrade;
        public float SprintBonusUpgrade => sprintBonusUpgrade;
        public float SlippingBonusUpgrade => slippingBonusUpgrade;
        public float AimSpeedUpgrade => aimSpeedUpgrade;
        public float ShootSpeedUpgrade => shootSpeedUpgrade;
        public float ReloadSpeedUpgrade => reloadSpeedUpgrade;
        public float DamageUpgrade => damageUpgrade;
        public float RangeUpgrade => rangeUpgrade;
        public float DropUpgrade => dropUpgrade;
        public float SpreadUpgrade => spreadUpgrade;
        public int AmmoMagazineSizeUpgrade => ammoMagazineSizeUpgrade;
        #endregion Crafting
        #endregion "Public Properties"

        #region Private Properties

        /// <summary>
        /// Although grouped under a region named for private properties, these are public and
        /// settable. Instances are shared assets, so a write here changes the data for every
        /// reference to the same item.
        /// </summary>
        public bool ToolNoMelee { get => toolNoMelee; set => toolNoMelee = value; }
        public AudioClip BrokenAudioClip { get => brokenAudioClip; set => brokenAudioClip = value; }
        public float GunProjectileShrapnelMaxRadius { get => gunProjectileShrapnelMaxRadius; set => gunProjectileShrapnelMaxRadius = value; }
        public float GunProjectileShrapnelRadiusFallOff { get => gunProjectileShrapnelRadiusFallOff; set => gunProjectileShrapnelRadiusFallOff = value; }
        public float MeleeAttackSpeed { get => meleeAttackSpeed; set => meleeAttackSpeed = value; }
        public bool CanEquip { get => canEquip; set => canEquip = value; }
        public GameObject GunProjectilePrefab { get => gunProjectilePrefab; set => gunProjectilePrefab = value; }
        public Affliction FoodRawInfectionRisk { get => foodRawInfectionRisk; set => foodRawInfectionRisk = value; }
        public bool AllowDryingRack { get => allowDryingRack; set => allowDryingRack = value; }
        public bool IsBow { get => isBow; set => isBow = value; }

        /// <summary>
        /// Read-only, unlike most neighbours in this region.
        /// </summary>
        public bool HasCondition => hasCondition;
        public string MendingQuestTrigger { get => mendingQuestTrigger; set => mendingQuestTrigger = value; }
        public bool HasWetness { get => hasWetness; set => hasWetness = value; }
        public List<EquipmentItem> BlueprintsYield => blueprintsYield;

        public float FireStartingStamina { get => fireStartingStamina; set => fireStartingStamina = value; }
        public float BurningTimeRestored { get => burningTimeRestored; set => burningTimeRestored = value; }
        public bool UseJournalEntry { get => useJournalEntry; set => useJournalEntry = value; }
        public EquipmentItem UiNameUnrevealedCheckOther { get => uiNameUnrevealedCheckOther; set => uiNameUnrevealedCheckOther = value; }
        public bool FoodDecayedCantConsume { get => foodDecayedCantConsume; set => foodDecayedCantConsume = value; }
        public float FoodWarmWarmthBonus { get => foodWarmWarmthBonus; set => foodWarmWarmthBonus = value; }
        #endregion Private Properties

        #region Methods

        /// <summary>
        /// Matches only the top-level category, whatever the sub-type fields hold.
        /// </summary>
        public bool IsClass(ItemType itemClass) => ItemClass == itemClass;
        /// <summary>
        /// Each sub-type overload also requires the top-level class to match. An item of class
        /// Consumable whose hidden itemEquipableClass is still Ranged returns false for
        /// IsClass(Equipable, Ranged).
        /// </summary>
        public bool IsClass(ItemType itemClass, EquipableType itemSubClass) => ItemClass == itemClass && ItemEquipableClass == itemSubClass;
        public bool IsClass(ItemType itemClass, CraftingSubType itemSubClass) => ItemClass == itemClass && ItemCraftingClass == itemSubClass;
        public bool IsClass(ItemType itemClass, ConsumableSubType itemSubClass) => ItemClass == itemClass && ItemConsumableClass == itemSubClass;
        public bool IsClass(ItemType itemClass, AmmoType itemSubClass) => ItemClass == itemClass && ItemAmmoClass == itemSubClass;

        /// <summary>
        /// Compares this item's class and active sub-type with reference. For a Consumable Food
        /// item, the reference must also be Consumable with Food; Generic matches only Generic.
        /// reference must be non-null, since its IsClass is called directly.
        /// </summary>
        public bool CompareClassWith(EquipmentItem reference)
        {
            if (IsClass(ItemType.Generic))
                return reference.IsClass(ItemType.Generic);

            if (IsClass(ItemType.Ammo))
                return reference.IsClass(ItemClass, ItemAmmoClass);

            if (IsClass(ItemType.Consumable))
                return reference.IsClass(ItemClass, ItemConsumableClass);
            if (IsClass(ItemType.Equipable))
                return reference.IsClass(ItemClass, ItemEquipableClass);
            if (IsClass(ItemType.Crafting))
                return reference.IsClass(ItemClass, this.itemCraftingClass);

            // Reached only for MultiItem, or for an ItemType value outside the declared members,
            // so those items never match anything.
            return false;
        }

        #endregion Methods

        /// <summary>
        /// Unity stores these enums as integers, so Generic, member 0, is the default for new
        /// assets. Inserting or reordering members would remap existing data.
        /// </summary>
        public enum ItemType
        {
            Generic,
            Equipable,
            Consumable,
            Crafting,
            Ammo,
            MultiItem
        }
        public enum EquipableType
        {
            Melee,
            Ranged,
            Tool,
            Clothing
        }
        public enum ConsumableSubType
        {
            Food,
            Drink,
            Herb,
            Medicine,
            Spice
        }
        public enum ContainerCountDisplayType
        {
            Count,
            Weight,
            Volume
        }
        public enum AmmoType
        {
            FlareAmmo,
            BowAmmo,
            RifleAmmo,
            ShootgunAmmo
        }
        public enum CraftingSubType
        {
            Material,
            Tinder,
            Blueprint,
            Skin,
            EquipableClothUpgrade,
            EquipableRangedUpgrade
        }
        /// <summary>
        /// None is given the value of Hidden, so both names are 0. A stored 0 reads back as
        /// whichever name ToString chooses, and comparisons against either name succeed.
        /// </summary>
        public enum BackpackCategory
        {
            Hidden,
            Tool,
            Food,
            FirstAid,
            Craft,
            Woods,
            Liquids,
            Containers,
            None = Hidden
        }

        /// <summary>
        /// Fixed is 0 and PerKg is 1; the restore calculation that uses them is not in this class.
        /// </summary>
        public enum CalorieRestoreMode
        {
            Fixed,
            PerKg
        }

    }
}
