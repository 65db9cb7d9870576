/*
 * Holds the survivor's inventory and worn equipment in one component. ItemContainer is a flat list
 * of runtime items. Per-category backpack grids place those items by footprint and stack them, and
 * named equipment slots hold worn items; the handheld slots are indexed by a tool's column in the
 * tool grid. Adding, removing, dropping, consuming and decaying an item all change ItemContainer
 * first, then bring the grid, slots, weight flag, scent volume and quest tracking back in step.
 * Environment minute and hour callbacks plus a one-second coroutine drive decay, item temperature,
 * wetness and the overweight penalty. Saving writes items in a fixed order and stores each slot's
 * item as an index into that order, which loading uses to rebuild grid placement and equipment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Doozy.Engine;
using MelleLio.Engine;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Localization;
using MelleLio.Engine.Saves;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor.Animation;
using MelleLio.Game.Survivor.Audio;
using MelleLio.Game.Survivor.Effects;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Skills;
using MelleLio.UI.Character;
using MelleLio.UI.HUD;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using Action = MelleLio.Game.Survivor.Health.Action;

namespace MelleLio.Game.Survivor.Equipment
{
	[HideMonoScript]
	public class SurvivorEquipment: MonoBehaviour, IEnvironmentTimeListener, ISaveable
	{
		
		#region General Attributes
		/// <summary>
		/// Finds the scene's SurvivorEquipment on first access and caches it in the static field.
		/// The getter returns null while no such object exists, and it searches again on the next
		/// access.
		/// </summary>
		public static SurvivorEquipment Instance {
			get {
				if (instance == null) {
					instance = FindObjectOfType<SurvivorEquipment>();
				}
				return instance;
			}
		}
		/// <summary>
		/// Counter raised by RevealItemName and, for journal items, by RevealItemLootAdd. Nothing
		/// in this class lowers it.
		/// </summary>
		public int FloraNewPings { get; set; }
		
		
		private static SurvivorEquipment instance;
		
		/// <summary>
		/// Lookup table for items. CreateAndAddItem and loading resolve items by Id against its
		/// Items list, and OnEnable disables the component when it is missing.
		/// </summary>
		[OnInspectorGUI("DrawTitle", false)]
		[SerializeField] private EquipmentItemBundle itemDatabase;
		/// <summary>
		/// DropItem instantiates this prefab for anything that is not equipable clothing and
		/// expects a Pickable component on it.
		/// </summary>
		[SerializeField] private GameObject dropPrefab;
		/// <summary>
		/// Used by DropItem for equipable clothing; it must carry a Clothing component.
		/// </summary>
		[SerializeField] private GameObject dropPrefabClothing;
		/// <summary>
		/// Layers that the downward raycast in GetDropPosFor can land a dropped item on.
		/// </summary>
		[SerializeField] private LayerMask dropRaycastMask;
		/// <summary>
		/// While this affliction is enabled, MaxWeight returns half the configured capacity.
		/// </summary>
		[SerializeField] private Affliction brokenRibs; 
		[SerializeField] private string brokenToolEffectId; 
		[SerializeField] private string poisonousConsumeEffectId;
		[SerializeField] private string spoiledConsumeEffectId;

		#endregion

		#region Backpack Parameters
		public EquipmentItemBundle ItemDatabase {
			get {
				return itemDatabase;
			}
		}
		
		/// <summary>
		/// Capacity compared against ItemsGetWeight to set OverWeight. With the default of 20,
		/// broken ribs lower it to 10.
		/// </summary>
		public float MaxWeight {
			get {
				if (SurvivorHealthInstance.AfflictionEnabled(brokenRibs))
				{
					return maxWeight / 2;
				}
				
				return maxWeight;
			}
		}
		
		[SerializeField] private float maxWeight = 20f;
		#endregion

		#region Equipment Settings

		#region General
		[PropertySpace]
		[Title("Equipment Slots Settings", null, TitleAlignments.Left)]
		[SerializeField] private List<EquipmentSlot> equipmentSlots;
		public List<EquipmentSlot> EquipmentSlots {
			get {
				return equipmentSlots;
			}
		}
		#endregion
		#region Handheld
		/// <summary>
		/// One descriptor per backpack category. OnEnable builds each descriptor's grid from its
		/// slotsX and slotsY, and an item whose category has no descriptor bypasses the grid
		/// entirely.
		/// </summary>
		[SerializeField] private List<CategoryDescriptor> categories;
		[PropertySpace]
		[Title("Handheld Slots Settings", null, TitleAlignments.Left)]
		[SerializeField] private List<string> equipmentHandheldSlots;
		public List<string> EquipmentHandheldSlots {
			get {
				return equipmentHandheldSlots;
			}
		}
		#endregion
		#region Wetness
		[Title("Wetness Settings", null, TitleAlignments.Left)]
		[SerializeField, Range(0f, 1f), SuffixLabel("% added", false)] private float wetnessWeightAdd;
		/// <summary>
		/// Wetness added each environment minute in warm or sheltered conditions; equipable items
		/// get this value and all other items get ten times it.
		/// </summary>
		[SerializeField] private float equippedDryingPerMinute;
		[SerializeField] private LayerMask waterCheckLayerMask;
		/// <summary>
		/// Multiplied by the water depth found in InventoryChecksRoutine to get the wetness added
		/// each second.
		/// </summary>
		[SerializeField] private float waterCheckValueToAdd;
		public LayerMask WaterCheckLayerMask { get => waterCheckLayerMask; }
		public float WetnessWeightMultipler{
			get {
				return wetnessWeightAdd;
			}
		}
		#endregion
		#region Scent
		[PropertySpace]
		[Title("Scent Settings", null, TitleAlignments.Left)]
		[SerializeField] private GameObject scentAlertVolume;
		[SerializeField] private float scentAlertVolumeRadius;
		#endregion

		#endregion

		#region General Settings

		#region Health
		[PropertySpace]
		[Title("Health Settings", null, TitleAlignments.Left)]
		
		[SerializeField] private Stat caloriesStat;
		public Stat CaloriesStat { get => caloriesStat; }
		[SerializeField] private Stat hydrationStat;
		public Stat HydrationStat { get => hydrationStat; }
		[SerializeField] private Stat energyStat;
		public Stat EnergyStat { get => energyStat; }
		[SerializeField] private Stat warmthStat;
		[SerializeField] private Stat handheldStat;
		[Space]
		[SerializeField] private WellbeingAction wellbeingWetClothing;
		/// <summary>
		/// Triggered at the first minute of being overweight and again after every further 60
		/// consecutive minutes.
		/// </summary>
		[SerializeField] private Action overWeightAction;
		/// <summary>
		/// Filled in OnEnable from the same GameObject if nothing assigned it earlier.
		/// </summary>
		public SurvivorHealth SurvivorHealthInstance { get; set; }
		#endregion
		#region Animation
		[PropertySpace]
		[Title("Animation Settings", null, TitleAlignments.Left)]
		[SerializeField] private string animationItemClassInt;
		public string AnimationItemClassClassInt {
			get {
				return animationItemClassInt;
			}
		}
		[SerializeField] private string animationItemClassFloat;
		public string AnimationItemClassFloat {
			get {
				return animationItemClassFloat;
			}
		}
		[SerializeField] private string animationItemChangeTrigger;
		public string AnimationItemChangeTrigger {
			get {
				return animationItemChangeTrigger;
			}
		}
		[SerializeField] private int animationItemClassFallback;
		public int AnimationItemClassFallback {
			get {
				return animationItemClassFallback;
			}
		}
		public SurvivorAnimator SurvivorAnimatorInstance { get; set; }
		#endregion
		#region PlaythroughTrackingSettings
		[PropertySpace]
		[Title("Tracking Settings", null, TitleAlignments.Left)]
		[SerializeField] private string sessionTrackingOnLiquid;
		public string SessionTrackingOnLiquid {
			get {
				return sessionTrackingOnLiquid;
			}
		}
		[SerializeField] private string sessionTrackingOnCalories;
		public string SessionTrackingOnCalories {
			get {
				return sessionTrackingOnCalories;
			}
		}
		#endregion
		#region Skills
		[PropertySpace]
		[Title("Skill Settings", null, TitleAlignments.Left)]
		[SerializeField] private Skill skillCooking;
		public Skill SkillCooking {
			get {
				return skillCooking;
			}
		}
		
		[SerializeField, Indent(1)] private string skillCookingFoodPoisoning;
		public string SkillCookingFoodPoisoning {
			get {
				return skillCookingFoodPoisoning;
			}
		}
		[SerializeField, Indent(1)] private string skillCookingShowCookingPercent;
		public string SkillCookingShowCookingPercent {
			get {
				return skillCookingShowCookingPercent;
			}
		}
		public SurvivorSkills SurvivorSkillsInstance { get; set; }
		#endregion
		#region Localization
		[PropertySpace]
		[Title("Localization Settings", null, TitleAlignments.Left)]
		[SerializeField] private string localizationInventoryFull = "Inventory Full";
		[SerializeField] private string localizationConsumed = "ui_hud_notification_consumed";
		[SerializeField] private string localizationUsed = "ui_hud_notification_used";
		[SerializeField] private string localizationFloraEntry = "ui_hud_notification_newflora";
		#endregion
		
		#endregion

		#region Equipment Parameters
		/// <summary>
		/// Index into EquipmentHandheldSlots of the active handheld slot; EquipmentHandheldInstance
		/// is that slot.
		/// </summary>
		public int EquipmentHandheldIdx { get; protected set; }
		public EquipmentSlot EquipmentHandheldInstance { get; protected set; }
		/// <summary>
		/// Every carried item, including equipped items and items whose category has no grid. Grid
		/// cells and equipment slots only ever reference items that are in this list.
		/// </summary>
		[ShowInInspector] public List<EquipmentItemRuntime> ItemContainer { get; set; }
		/// <summary>
		/// Pairs of item and food state whose info has been revealed; RevealItemInfoAdd keeps the
		/// pairs unique.
		/// </summary>
		public List<EquipmentItemRuntime.ItemRevealable> RevealedInfoItems { get; set; }
		public List<EquipmentItem> RevealedItemNames { get; set; }
		public List<EquipmentItem> LootedInfoItems { get; set; }
		public List<EquipmentLootListenerDescriptor> LootListeners { get; set; }
		/// <summary>
		/// These three flags gate the HUD notifications for looting, consuming and flora
		/// discoveries; the underlying effects still apply when a flag is off.
		/// </summary>
		public bool logLoot { get; set; } = true;
		public bool logConsume { get; set; } = true;
		public bool logFloraReveal { get; set; } = true;
		public List<HandheldOverride> HandheldExtraGraphics { get; set; }
		/// <summary>
		/// While this is true, ChangeHandheld refuses any index other than the current one.
		/// </summary>
		public bool HandheldOverrided { get; private set; }
		public string HandheldOverridedLockId { get; private set; }
		/// <summary>
		/// Anchor point and running counter used to spread successive drops in rings around one
		/// spot. DropItem resets both once the survivor is more than 1 unit from the anchor.
		/// </summary>
		public Vector3 LastDropPosition { get; set; }
		public int LastDropCount { get; set; }
		/// <summary>
		/// Recomputed after every add and remove. MinutesOverWeight counts consecutive overweight
		/// environment minutes and returns to 0 once the survivor is no longer overweight.
		/// </summary>
		public bool OverWeight { get; private set; }
		public int MinutesOverWeight { get; private set; }
		
		
		#region Utilities
		public int ItemsGetCount() {
			return ItemContainer.Count;
		}
		
		/// <summary>
		/// Items in the None category add no weight. Wet clothing gains weight: a clothing item
		/// weighing 2 with multiplier 0.5 and wetness 0.6 counts as 2 + 2*0.5*0.6 = 2.6.
		/// </summary>
		public float ItemsGetWeight() {
			float result = 0f;
			
			foreach (EquipmentItemRuntime item in ItemContainer) {
			
				if (item.Reference.backpackDisplayCategory != EquipmentItem.BackpackCategory.None) {
					result += item.ActualWeight;
					
					if (item.Reference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Clothing)) {
						result += item.ActualWeight * WetnessWeightMultipler * item.ActualWetness;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Sums the scent of every carried item and clamps the result to 0..1, so items past the
		/// cap add nothing more to the alert volume.
		/// </summary>
		public float ItemsGetScent()
		{
			float result = 0f;
			foreach (EquipmentItemRuntime instance in ItemContainer)
			{
				result += instance.ActualScent;
			}
			return Mathf.Clamp01(result);
		}
		/// <summary>
		/// Sums the cold proofness of worn items after a wetness penalty. For an item with
		/// proofness 10 and wetness 0.5, the multiplier is 0.9, giving 10 - 9 = 1. At wetness 1 the
		/// multiplier is 1.5, giving -5, so soaked clothing can lower the total. An item with decay
		/// of 0.95 or more is capped at 0, which removes its positive proofness but keeps a
		/// negative value.
		/// </summary>
		public float ClothingGetColdProofness()
		{
			float result = 0f;
			foreach (EquipmentSlot slot in EquipmentSlots)
			{
				if (slot.ItemInstance != null)
				{
					float itemProofness = slot.ItemInstance.Reference.ColdProofness;
					
					float wetnessMulti = WetnessToProofnessMultiForumla(slot.ItemInstance.ActualWetness);
					itemProofness -= slot.ItemInstance.Reference.ColdProofness * wetnessMulti;

					float decayMulti = DecayToProofnessMultiFormula(slot.ItemInstance.ActualDecayLevel);
					itemProofness = Mathf.Clamp(
						itemProofness, 
						float.MinValue, 
						(decayMulti == 0) ? 0 : float.MaxValue
					);

					result += itemProofness;
				}
			}
			return result;
		}

		/// <summary>
		/// Works like cold proofness without the wetness step: a nearly decayed item (0.95 or more)
		/// contributes at most 0, while negative bonuses still count.
		/// </summary>
		public float ClothingGetProtectionBonus()
		{
			float result = 0f;
			foreach (EquipmentSlot slot in EquipmentSlots)
			{
				if (slot.ItemInstance != null)
				{
					float protectionBonus = slot.ItemInstance.Reference.ProtectionBonus;
					float decayMulti = DecayToProofnessMultiFormula(slot.ItemInstance.ActualDecayLevel);
					protectionBonus = Mathf.Clamp(
						protectionBonus,
						float.MinValue,
						(decayMulti == 0) ? 0 : float.MaxValue
					);

					result += protectionBonus;
				}
			}
			return result;
		}

		/// <summary>
		/// Starts at a factor of 1 and adds each worn item's SprintBonus, so bonuses of 0.1 and
		/// -0.05 give 1.05. Decay and wetness do not affect this value.
		/// </summary>
		public float ClothingGetSprint()
		{
			float result = 1f;
			foreach (EquipmentSlot slot in EquipmentSlots) {
				if(slot.ItemInstance != null) {
					float sprintBonus = slot.ItemInstance.Reference.SprintBonus;
					result += sprintBonus;
				}
			}
			return result;
		}

		/// <summary>
		/// Maps wetness to a penalty multiplier. Below 0.2 the multiplier is 0; from 0.2 up to 0.8
		/// it is wetness + 0.4; from 0.8 up to 1 it is wetness + 0.45; at exactly 1 it is 1.5.
		/// Values above 1 fall through to 0.
		/// </summary>
		private float WetnessToProofnessMultiForumla(float wetness)
		{
			float result = 0f;
			if(wetness >= 0.2f && wetness < 0.8f) {
				result = wetness + 0.4f;
			}else if(wetness >= 0.8f && wetness < 1f) {
				result = wetness + 0.45f;
			}else if(wetness == 1f) {
				result = wetness + 0.5f;
			}
			return result;
		}

		/// <summary>
		/// Step function: 0 once decay reaches 0.95, otherwise 1. Callers only check whether the
		/// result is zero.
		/// </summary>
		private float DecayToProofnessMultiFormula(float decay)
		{
			if(decay >= 0.95f) {
				return 0f;
			}else{
				return 1f;
			}
		}
		#endregion
		
		#endregion


		#region General Functions

		#region Initialization
		
		/// <summary>
		/// Setup runs on every enable. The item lists are created only when null, so their contents
		/// survive a disable and re-enable. The category grids, however, are rebuilt empty on each
		/// enable.
		/// </summary>
		public void OnEnable() {
			if (!LoadDatabase()) {
				Debug.LogError("[Character] Loading Item DB Failed");
				enabled = false;
				return;
			}
			if(ItemContainer == null) {
				ItemContainer = new List<EquipmentItemRuntime>();
			}
			if(RevealedInfoItems == null) {
				RevealedInfoItems = new List<EquipmentItemRuntime.ItemRevealable>();
			}
			if (RevealedItemNames == null) {
				RevealedItemNames = new List<EquipmentItem>();
			}
			if (LootedInfoItems == null) {
				LootedInfoItems = new List<EquipmentItem>();
			}
			if(SurvivorHealthInstance == null) {
				SurvivorHealthInstance = GetComponent<SurvivorHealth>();
			}
			if(SurvivorAnimatorInstance == null) {
				SurvivorAnimatorInstance = GetComponent<SurvivorAnimator>();
			}
			if(SurvivorSkillsInstance == null) {
				SurvivorSkillsInstance = GetComponent<SurvivorSkills>();
			}
			// Builds each grid as grid[y][x], where each cell is a list of items. An item wider or
			// taller than one cell appears in every cell it covers, and the items stacked in one
			// place share that place's cell lists.
			foreach(CategoryDescriptor category in categories) {
				category.grid = new List<List<List<EquipmentItemRuntime>>>();
				for(int y=0; y<category.slotsY; y++) {
					category.grid.Add(new List<List<EquipmentItemRuntime>>());
					for(int x=0; x<category.slotsX; x++) {
						category.grid[y].Add(new List<EquipmentItemRuntime>());
					}
				}
			}
			
			// Collects the HandheldOverride children before ToggleOverrideGraphics reads them.
			// ChangeHandheld then selects slot 0 and needs SurvivorAnimatorInstance, which is
			// resolved above.
			HandheldExtraGraphics = new List<HandheldOverride>(GetComponentsInChildren<HandheldOverride>());
			
			ToggleOverrideGraphics("");
			ChangeHandheld(0, false);

			// Starts the one-second water and handheld checks and registers for the environment
			// minute and hour callbacks.
			StartCoroutine(InventoryChecksRoutine());
			EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
		}

		private void OnDisable()
		{
			// The bool cast relies on Unity's object truthiness, so nothing is deregistered after
			// EnvironmentCore has been destroyed.
			if((bool)EnvironmentCore.Instance) {
				EnvironmentCore.Instance.DeregisterTimeListener(this);
			}
		}

		/// <summary>
		/// Reports success only when an item database is assigned; nothing is loaded here.
		/// </summary>
		public bool LoadDatabase() {
			Debug.Log("[Character] Loading Item DB");
			return ItemDatabase != null;
		}
		
		#endregion

		#region Backpack Functions
		/// <summary>
		/// Includes items in every state, equipped ones too, as long as their category matches.
		/// </summary>
		public List<EquipmentItemRuntime> GetAllItemsOfCategory(EquipmentItem.BackpackCategory category) {
			return ItemContainer.FindAll(x => x.Reference.backpackDisplayCategory == category);
		}
		public CategoryDescriptor GetCategoryFor(EquipmentItem.BackpackCategory category) {
			return categories.Find(x => x.type == category);
		}
		/// <summary>
		/// Places an item in its category's grid and records the top-left cell on the item. A
		/// stackable item first tries to join an existing stack; otherwise the first free area,
		/// scanned row by row, wins. Returns false when nothing fits. Returns true without placing
		/// anything when the category has no descriptor, and the item's position then stays as it
		/// was.
		/// </summary>
		public bool InputInGrid(EquipmentItemRuntime instance, bool pings) {
			CategoryDescriptor category = categories.Find(x => x.type == instance.Reference.backpackDisplayCategory);
			if (category == null) {
				return true;
			}
			if(category.InterfacePings == null) {
				category.InterfacePings = new List<EquipmentItemRuntime>();
			}

			List<List<List<EquipmentItemRuntime>>> grid = category.grid;
			// Find item in grid which is stackable with this one
			if (instance.Reference.Stackable) {
				// A stack qualifies when its cell is non-empty, holds fewer than stackingMax
				// items, and its first item has the same reference and food state. With the
				// default stackingMax of 1 no stack ever qualifies.
				for(int yi=0; yi<grid.Count; yi++) {
					int xi = grid[yi].FindIndex(x => x.Count > 0 && x.Count < category.stackingMax && x[0].Reference == instance.Reference
						&& x[0].GetFoodState() == instance.GetFoodState());
					if(xi != -1) {
						instance.inventoryGridPositionX = xi;
						instance.inventoryGridPositionY = yi;
						for(int y=0; y<instance.Reference.backpackSizeY; y++) {
							for(int x=0; x<instance.Reference.backpackSizeX; x++) {
								grid[yi+y][xi+x].Add(instance);
							}
						}
						if (pings) {
							category.InterfacePings.Add(instance);
						}
						return true;
					}
				}
			}
			
			// The loop bounds keep the footprint inside the grid. For a 2x2 item in a 4x3 grid,
			// candidate top-left cells run over x 0..2 and y 0..1.
			for(int yi=0; yi<grid.Count - instance.Reference.backpackSizeY + 1; yi++) {
				for(int xi=0; xi<grid[yi].Count - instance.Reference.backpackSizeX + 1; xi++) {
					bool canInput = true;
					for(int y=0; y<instance.Reference.backpackSizeY; y++) {
						for(int x=0; x<instance.Reference.backpackSizeX; x++) {
							if(grid[yi+y][xi+x].Count > 0) {
								canInput = false;
								break;
							}
						}
						if(!canInput) {
							break;
						}
					}
					if(canInput) {
						instance.inventoryGridPositionX = xi;
						instance.inventoryGridPositionY = yi;
						for(int y=0; y<instance.Reference.backpackSizeY; y++) {
							for(int x=0; x<instance.Reference.backpackSizeX; x++) {
								grid[yi+y][xi+x].Add(instance);
							}
						}
						if(pings) {
							category.InterfacePings.Add(instance);
						}
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Clears the item from every cell of its footprint and from the category's pings. An item
		/// whose position is negative (not placed) is left alone, so calling this twice is
		/// harmless.
		/// </summary>
		public void OutputInGrid(EquipmentItemRuntime instance) {
			CategoryDescriptor category = categories.Find(x => x.type == instance.Reference.backpackDisplayCategory);
			if (category == null) {
				return;
			}

			int instancePosX = instance.inventoryGridPositionX;
			int instancePosY = instance.inventoryGridPositionY;
			// ignore when not present in grid
			if(instancePosX < 0 || instancePosY < 0) {
				return;
			}

			// The position is reset before the cells are cleared, so the item reads as unplaced
			// from here on.
			instance.inventoryGridPositionX = -1;
			instance.inventoryGridPositionY = -1;

			if (category.InterfacePings == null) {
				category.InterfacePings = new List<EquipmentItemRuntime>();
			}
			category.InterfacePings.Remove(instance);

			for (int y=instancePosY; y<instancePosY + instance.Reference.backpackSizeY; y++) {
				for(int x=instancePosX; x<instancePosX + instance.Reference.backpackSizeX; x++) {
					category.grid[y][x].Remove(instance);
				}
			}
		}
		/// <summary>
		/// Handles a drag inside one category's grid. A normal click moves or swaps the whole stack
		/// at the source (the cell lists themselves are moved); a split moves only this one
		/// instance. The target must keep the item's footprint inside the grid, because targetX and
		/// targetY index cells without clamping. After the move, tools are re-equipped to match
		/// their new columns.
		/// </summary>
		public void MoveInGrid(EquipmentItemRuntime instance, int targetX, int targetY, bool splitFromStack = false) {
			CategoryDescriptor category = categories.Find(x => x.type == instance.Reference.backpackDisplayCategory);
			if (category == null) {
				return;
			}
			
			// Single click
			bool isSingleClick = !splitFromStack;
				
			int instancePosX = instance.inventoryGridPositionX;
			int instancePosY = instance.inventoryGridPositionY;
			
			// Size of the stack the item currently sits in, read before any cell changes. The
			// stack-join branch uses it to cap how many items move.
			int instanceCountInGrid = category.grid[instancePosY][instancePosX].Count;
			
			// Target slot occupant
			List<EquipmentItemRuntime> temp = category.grid[Mathf.Clamp(targetY + instance.Reference.backpackSizeY / 2, 0, category.slotsY - 1)][Mathf.Clamp(targetX + instance.Reference.backpackSizeX / 2, 0, category.slotsX - 1)];
			// The occupant is read from the cell under the middle of the dropped footprint,
			// clamped to the grid. A 2x2 item dropped at (3,1) probes cell (4,2).
			EquipmentItemRuntime otherInstance = temp.Count == 0 ? null : temp[0];
			
			// With an occupant, the stack count and any join use the occupant's recorded top-left
			// cell rather than the drop position.
			int otherPosX = otherInstance != null ? otherInstance.inventoryGridPositionX : targetX;
			int otherPosY = otherInstance != null ? otherInstance.inventoryGridPositionY : targetY;

			int otherCountInGrid = category.grid[otherPosY][otherPosX].Count;
			
			// Moving to empty slot (Including not removing)
			if(otherInstance == null || temp.Contains(instance)) {
				// Entered when the probed cell is empty or already holds this item. A normal click
				// may overlap its own old footprint; a split needs fully empty cells.
				bool canMove = true;
				for(int y=0; y<instance.Reference.backpackSizeY; y++) {
					for(int x=0; x<instance.Reference.backpackSizeX; x++) {
						List<EquipmentItemRuntime> targetTemp = category.grid[targetY + y][targetX + x];
						// validate space not empty or doesnt include self
						if(isSingleClick) {
							if (targetTemp.Count > 0 && !targetTemp.Contains(instance)) {
								Debug.Log("Carry Empty Fail 1");
								canMove = false;
								break;
							}
						}else {
							if(targetTemp.Count > 0) {
								Debug.Log("Carry Empty Fail 2");
								canMove = false;
								break;
							}
						}
					}
				}
				
				if(canMove) {
					if (isSingleClick) {
						Debug.Log("Carry Empty Done 1");
						// All source lists are collected and replaced with empty ones before any
						// target is written. This order lets the old and new footprints overlap
						// without losing the stack. Positions are then set from the lists now at
						// the target's top-left cell.
						List<List<List<EquipmentItemRuntime>>> temp2 = new List<List<List<EquipmentItemRuntime>>>();
						for(int y=0; y<instance.Reference.backpackSizeY; y++) {
							List<List<EquipmentItemRuntime>> temp3 = new List<List<EquipmentItemRuntime>>();
							temp2.Add(temp3);
							for(int x=0; x<instance.Reference.backpackSizeX; x++) {
								temp3.Add(category.grid[instancePosY + y][instancePosX + x]);
								category.grid[instancePosY + y][instancePosX + x] = new List<EquipmentItemRuntime>();
							}
						}
						for(int y=0; y<instance.Reference.backpackSizeY; y++) {
							for(int x=0; x<instance.Reference.backpackSizeX; x++) {
								category.grid[targetY + y][targetX + x] = temp2[y][x];
							}
						}
						category.grid[targetY][targetX].ForEach(x => {
							x.inventoryGridPositionX = targetX;
							x.inventoryGridPositionY = targetY;
						});
					}else {
						Debug.Log("Carry Empty Done 2");
						// Moves one instance out of the source cells and into the target cells,
						// leaving the rest of its stack in place.
						for(int y=0; y<instance.Reference.backpackSizeY; y++) {
							for(int x=0; x<instance.Reference.backpackSizeX; x++) {
								category.grid[instancePosY + y][instancePosX + x].Remove(instance);
								category.grid[targetY + y][targetX + x].Add(instance);
							}
						}
						
						instance.inventoryGridPositionX = targetX;
						instance.inventoryGridPositionY = targetY;
					}
				}
			// Replacing with other item (Including stack join)
			}else if (otherInstance != null && !temp.Contains(instance)) {
				// Only same-size items can swap or join; different sizes just log a warning and
				// change nothing.
				if (isSingleClick) {
					// Replace other item (Move instance and other)
					if(otherInstance.Reference.backpackSizeX == instance.Reference.backpackSizeX && otherInstance.Reference.backpackSizeY == instance.Reference.backpackSizeY) {
						// Joins stacks by moving as many items as the target can still take. With
						// stackingMax 5, a target holding 3 and a source holding 4, 2 items move
						// and 2 stay behind.
						if(instance.Reference.Stackable && 
						   otherInstance.Reference == instance.Reference && 
						   category.stackingMax - otherCountInGrid > 0) {
							for(int y=0; y<instance.Reference.backpackSizeY; y++) {
								for(int x=0; x<instance.Reference.backpackSizeX; x++) {
									List<EquipmentItemRuntime> temp2 = category.grid[instancePosY + y][instancePosX + x].GetRange(0, Mathf.Min(category.stackingMax - otherCountInGrid, instanceCountInGrid));
									category.grid[instancePosY + y][instancePosX + x].RemoveRange(0, Mathf.Min(category.stackingMax - otherCountInGrid, instanceCountInGrid));
									category.grid[otherPosY + y][otherPosX + x].AddRange(temp2);
								}
							}
							category.grid[otherPosY][otherPosX].ForEach(x => {
								x.inventoryGridPositionX = otherPosX;
								x.inventoryGridPositionY = otherPosY;
							});
						}else {
							// Swaps the two footprints' cell lists wholesale, then rewrites the
							// positions of everything in both stacks.
							for(int y=0; y<instance.Reference.backpackSizeY; y++) {
								for(int x=0; x<instance.Reference.backpackSizeX; x++) {
									List<EquipmentItemRuntime> temp2 = category.grid[otherPosY + y][otherPosX + x];
									category.grid[otherPosY + y][otherPosX + x] = category.grid[instancePosY + y][instancePosX + x];
									category.grid[instancePosY + y][instancePosX + x] = temp2;
								}
							}
							category.grid[otherPosY][otherPosX].ForEach(x => {
								x.inventoryGridPositionX = otherPosX;
								x.inventoryGridPositionY = otherPosY;
							});
							category.grid[instancePosY][instancePosX].ForEach(x => {
								x.inventoryGridPositionX = instancePosX;
								x.inventoryGridPositionY = instancePosY;
							});
						}
					}else {
						Debug.LogWarning("[Inventory] Swapping items of different size is currently not implemented");
					}
				// Stack Join/Take
				}else {
					// A split drop onto a matching stack with room moves just this one instance
					// onto it. Otherwise nothing happens.
					if(instance.Reference.Stackable && otherInstance.Reference == instance.Reference
					    && category.stackingMax - otherCountInGrid > 0) {
						for (int y = 0; y<instance.Reference.backpackSizeY; y++) {
							for (int x = 0; x < instance.Reference.backpackSizeX; x++) {
								category.grid[instancePosY+y][instancePosX+x].Remove(instance);
								category.grid[otherPosY + y][otherPosX + x].Add(instance);
							}
						}
						instance.inventoryGridPositionX = otherPosX;
						instance.inventoryGridPositionY = otherPosY;
					}
				}
			}
				
			// Check if moving/replacing tool
			if(instance.Reference.backpackDisplayCategory == EquipmentItem.BackpackCategory.Tool && instance.Reference.IsClass(EquipmentItem.ItemType.Equipable)) {
				// For equipable tools, the grid column selects the handheld slot. Both items are
				// unequipped first, then re-equipped into the slots matching their new X
				// positions.
				int startGridPosX = instance.inventoryGridPositionX;
				
				TryUnequip(instance);
				if(otherInstance != null) {
					TryUnequip(otherInstance);
					int otherInstanceStartGridPosX = otherInstance.inventoryGridPositionX;
					Equip(otherInstance, EquipmentHandheldSlots[otherInstanceStartGridPosX]);
				}
				Equip(instance, EquipmentHandheldSlots[startGridPosX]);
			}
		}
		#endregion

		#region Inventory Functions
		/// <summary>
		/// Writes the item into its footprint at the given cell without checking whether the cells
		/// are free or inside the grid. Negative positions are ignored, which leaves the item
		/// unplaced.
		/// </summary>
		public void UpdateGridPos(EquipmentItemRuntime instance, int targetX, int targetY) {
			CategoryDescriptor category = categories.Find(x => x.type == instance.Reference.backpackDisplayCategory);
			if (category == null) {
				return;
			}

			if(targetX < 0 || targetY < 0) {
				return;
			}
			instance.inventoryGridPositionX = targetX;
			instance.inventoryGridPositionY = targetY;

			for(int y=targetY; y<targetY + instance.Reference.backpackSizeY; y++) {
				for(int x=targetX; x<targetX + instance.Reference.backpackSizeX; x++) {
					category.grid[y][x].Add(instance);
				}
			}
		}
		
		
		/// <summary>
		/// Repacks one category: items are ordered by footprint area, largest first, all are taken
		/// out, then each goes back through first-fit without pings. Items that no longer fit
		/// trigger an inventory-full notice and are dropped.
		/// </summary>
		[Button]
		public void SortGrid(EquipmentItem.BackpackCategory gridCategory) {
			List<EquipmentItemRuntime> sortedItems = GetAllItemsOfCategory(gridCategory).OrderByDescending(x => x.Reference.backpackSizeX * x.Reference.backpackSizeY).ToList();
			sortedItems.ForEach(x => {
				OutputInGrid(x);
			});
			sortedItems.ForEach(x => {
				if (InputInGrid(x, false) == false) {
					UIHUDNotificationQueue.Instance.AddNotification(LocalizationManager.GetString(localizationInventoryFull), string.Empty, null);
					DropItem(x);
				}
			});
		}
		#endregion

		#region Item Manipulation Functions
		/// <summary>
		/// Adds one runtime item. Null items and items already held are rejected with an error. The
		/// item joins ItemContainer before grid placement because DropItem only acts on held items;
		/// a full grid therefore drops it straight back out, and the remaining bookkeeping is
		/// skipped.
		/// </summary>
		public void AddItem(EquipmentItemRuntime instance, bool notifications = false, bool skipGrid = false) {
			if(instance == null) {
				Debug.LogError("Trying to add null item to inventory. This should never happen");
				return;
			}else if(ItemContainer.Contains(instance)) {
				Debug.LogError("[INVENTORY] Trying to input Item that's already in inventory");
				return;
			}
			
			// A multi-item is never stored itself; each yield is created from the database in its
			// listed count instead.
			if (instance.Reference.IsClass(EquipmentItem.ItemType.MultiItem)) {
				foreach (EquipmentItemStack item in instance.Reference.multiItemYields) {
					CreateAndAddItem(item.ItemReference, item.Count, notifications);
				}
				return;
			}

			ItemContainer.Add(instance);

			bool inputResult = true;
			if (!skipGrid) {
				inputResult = InputInGrid(instance, true);
			}
			if (!inputResult) {
				UIHUDNotificationQueue.Instance.AddNotification(LocalizationManager.GetString(localizationInventoryFull), string.Empty, null);
				DropItem(instance);
				return;
			}

			// Equipable tools are equipped right away into the handheld slot of their grid column.
			if(instance.Reference.IsClass(EquipmentItem.ItemType.Equipable) && instance.Reference.backpackDisplayCategory == EquipmentItem.BackpackCategory.Tool) {
				Equip(instance, EquipmentHandheldSlots[instance.inventoryGridPositionX]);
			}

			// Grants each yielded blueprint once: one already held is skipped, and a new one is
			// added silently and announced to the craft and build modules.
			foreach (EquipmentItem blueprint in instance.Reference.BlueprintsYield) {
				if(blueprint == null) {
					continue;
				}
				if(!ContainsItem(blueprint, 1f)) {
					EquipmentItemRuntime blueprintInstance = CreateAndAddItem(blueprint, false, false);
					SurvivorCore.InstanceCraftModule.NotifyNewBlueprints(-1, blueprintInstance.Reference);
					SurvivorCore.InstanceBuildModule.NotifyNewBlueprints(-1, blueprintInstance.Reference);
				}
			}

			// CountItem includes the item just added, so picking up a second item whose Id starts
			// with wood_log drops that new one again, and it skips the rest of the bookkeeping.
			if(instance.Reference.Id.StartsWith("wood_log") && CountItem(instance.Reference) > 1) {
				DropItem(instance);
				return;
			}
			
			// Records the loot for session stats, first-loot discovery and registered loot
			// listeners. Map items add an interface ping only when notifications are on.
			SessionManager.Instance.StatsAddValue(instance.Reference.onLootTrackingProp);
			
			RevealItemLootAdd(instance.Reference);
			NotifyLootListeners(instance);
			if (instance.ReferenceId.StartsWith("map_") & notifications) {
				SurvivorCore.InstanceMappingModule.InterfacePings += 1;
			}

			
			GetComponent<QuestManager>().OnInventoryChangeTracked(this, instance);
			
			UpdateScent();
			
			// Weight, scent and quest state are refreshed after every successful add, the same way
			// RemoveItem refreshes them.
			OverWeight = ItemsGetWeight() > MaxWeight;
			
			// The HUD entry is shown only when the revealed or unrevealed display name is
			// non-empty.
			if(logLoot && notifications && !string.IsNullOrEmpty(instance.GetDisplayName(RevealItemNameCheck(instance.Reference)))) {
				UIHUDNotificationQueue.Instance.AddNotification(instance.GetDisplayName(RevealItemNameCheck(instance.Reference)), String.Empty, instance.Reference.UiDisplayIcon);
			}
			
		}

		/// <summary>
		/// Adds each item in turn with the same notification setting and normal grid placement.
		/// </summary>
		public void AddItem(List<EquipmentItemRuntime> instances, bool notifications = false) {
			instances.ForEach(x => {
				AddItem(x, notifications);
			});
		}

		
		/// <summary>
		/// Creates the runtime item from the database entry with the same Id, not from the passed
		/// reference object, then adds it. Returns null when the Id is unknown. For multi-items,
		/// the returned instance is not itself held.
		/// </summary>
		public EquipmentItemRuntime CreateAndAddItem(EquipmentItem reference, bool notifications = false, bool skipGrid = false) {

			EquipmentItem DBItem = ItemDatabase.Items.Find(x => x != null && x.Id == reference.Id);
			
			if (DBItem == null) {
				Debug.LogWarning("Trying to add item " + reference.Id + " that does not exist in item database");
				return null;
			}
			
			EquipmentItemRuntime instance = new EquipmentItemRuntime(DBItem);

			AddItem(instance, notifications, skipGrid);

			return instance;
		}
		
		/// <summary>
		/// Adds count separate instances, each placed in the grid individually.
		/// </summary>
		public void CreateAndAddItem(EquipmentItem reference, int count, bool notifications = false) {
			for(int i=0; i<count; i++) {
				CreateAndAddItem(reference, notifications, false);
			}
		}

		
		
		/// <summary>
		/// Returns the first held item with the same Id whose decay does not exceed maximumDecay,
		/// or null if none matches.
		/// </summary>
		public EquipmentItemRuntime FindItem(EquipmentItem reference, float maximumDecay = 1f) {
			return ItemContainer.Find(x => x.ReferenceId == reference.Id && x.ActualDecayLevel <= maximumDecay);
		}
		public int CountItem(EquipmentItem reference)
		{
			return ItemContainer.FindAll(x => x.ReferenceId == reference.Id).Count;
		}
		/// <summary>
		/// Compares the item reference itself, where the other overloads compare Ids.
		/// </summary>
		public bool ContainsItem(EquipmentItem reference, float maximumDecay = 1f) {
			return ItemContainer.Find(x => x != null && x.Reference == reference && x.ActualDecayLevel <= maximumDecay) != null;
		}
		
		/// <summary>
		/// True when at least count held items share the Id and are within the decay limit.
		/// </summary>
		public bool ContainsItem(EquipmentItem reference, int count, float maximumDecay = 1f) {
			return ItemContainer.FindAll(x => x.ReferenceId == reference.Id && x.ActualDecayLevel <= maximumDecay).Count >= count;
		}
		
		public bool ContainsItem(EquipmentItemRuntime instance) {
			return ItemContainer.Contains(instance);
		}

		
		
		/// <summary>
		/// Removes the first held item with that Id, whatever its decay.
		/// </summary>
		public void RemoveItem(EquipmentItem reference) {
			if (!ContainsItem(reference, 1f)) {
				Debug.LogWarning("Tried to remove item that does not exist in inventory");
				return;
			}
			EquipmentItemRuntime instance = ItemContainer.Find(x => x.ReferenceId == reference.Id);
			RemoveItem(instance);
		}
		
		/// <summary>
		/// Checks the whole count up front, so either all count items go or none do. Quest, scent
		/// and weight updates run once at the end.
		/// </summary>
		public void RemoveItem(EquipmentItem reference, int count) {
			if(!ContainsItem(reference, count, 1f)) {
				Debug.LogWarning("Tried to remove items that does not exist in inventory or not in correct amount");
				return;
			}
			for(int i=0; i<count; i++) {
				EquipmentItemRuntime instance = ItemContainer.Find(x => x.ReferenceId == reference.Id);
				TryUnequip(instance);
				OutputInGrid(instance);
				ItemContainer.Remove(instance);
			}
			
			GetComponent<QuestManager>().OnInventoryChangeTracked(this);
			
			UpdateScent();
			
			OverWeight = ItemsGetWeight() > MaxWeight;
		}
		
		/// <summary>
		/// Order matters: the item is unequipped and taken out of the grid while it is still known,
		/// then dropped from ItemContainer, and the derived state is refreshed.
		/// </summary>
		public void RemoveItem(EquipmentItemRuntime instance) {
			if (instance == null) {
				return;
			}
			TryUnequip(instance);
			OutputInGrid(instance);
			ItemContainer.Remove(instance);
			
			GetComponent<QuestManager>().OnInventoryChangeTracked(this);
			
			UpdateScent();
			
			OverWeight = ItemsGetWeight() > MaxWeight;
		}
		
		/// <summary>
		/// Unequips the first slot holding this item; items that are not equipped are ignored.
		/// </summary>
		public void TryUnequip(EquipmentItemRuntime instance) {
			if(instance == null) {
				return;
			}
			for(int i=0; i<EquipmentSlots.Count; i++) {
				if (EquipmentSlots[i].ItemInstance == instance) {
					UnEquip(EquipmentSlots[i].Id);
					break;
				}
			}
		}
		#endregion
		
		#region Wetness Functions
		/// <summary>
		/// Worn items get the full value; carried items that are not worn get value times
		/// backpackValueMultiplier. With 0.05 and the default 0.1, backpack items gain 0.005.
		/// </summary>
		public void AddGlobalWetness(float value, float backpackValueMultiplier = 0.1f) {
			foreach(EquipmentSlot slot in EquipmentSlots) {
				if(slot.ItemInstance != null) {
					slot.ItemInstance.AddWetness(value);
				}
			}
			for(int i=0; i<ItemContainer.Count; i++) {
				EquipmentItemRuntime checkItem = ItemContainer[i];
				if(!EquipmentSlots.Any(z => z.ItemInstance == checkItem)) {
					checkItem.AddWetness(value * backpackValueMultiplier);
				}
			}
		}
		public void AddWetness(EquipmentItemRuntime instance, float value) {
			instance.AddWetness(value);
		}
		#endregion
		
		#region Drop/Place Functions
		/// <summary>
		/// Whether an item can be dropped depends only on its reference's Dropable flag;
		/// non-droppable items stay in the inventory even when DropItem is called.
		/// </summary>
		public bool CanDropItem(EquipmentItem reference) {
			return reference.Dropable;
		}
		public bool CanDropItem(EquipmentItemRuntime item) {
			return CanDropItem(item.Reference);
		}
		
		/// <summary>
		/// Spawns a world object for a held, droppable item and removes the item from the
		/// inventory; any other item is ignored.
		/// </summary>
		public void DropItem(EquipmentItemRuntime item) {
			if(!ContainsItem(item) || !CanDropItem(item)) {
				return;
			}
			Debug.Log("dropping " + item.Reference);
			
			// Moving more than 1 unit from the previous drop anchor starts a fresh ring of drops
			// around the current position.
			if (Vector3.Distance(transform.position, LastDropPosition) > 1f) {
				LastDropPosition = transform.position;
				LastDropCount = 1;
			}
			// Falls back to the survivor's own position and up vector when no ground was found.
			DropPoint point = GetDropPosFor(LastDropCount, 7, 0.35f);
			if(point == null) {
				point = new DropPoint(transform.position, transform.up);
			}
			
			bool isClothing = item.Reference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Clothing);
			
			GameObject dropped = Instantiate(isClothing ? dropPrefabClothing : dropPrefab);
			
			// The object gets a random spin about the vertical axis, then is tilted from the
			// survivor's up vector onto the ground normal.
			Quaternion onlyUpwardsRotation = Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f));
			dropped.transform.SetPositionAndRotation(point.point, onlyUpwardsRotation);
			dropped.transform.rotation = Quaternion.FromToRotation(transform.up, point.normal) * dropped.transform.rotation;
			
			// The item leaves the inventory, and is unequipped and cleared from the grid, before
			// the world object takes ownership of it.
			RemoveItem(item);
			
			if (!isClothing) {
				dropped.GetComponent<Pickable>().InputRuntimeItem(item, true);
			}else {
				dropped.GetComponent<Clothing>().InputRuntimeItem(item);
			}
			
			LastDropCount++;
		}
		
		/// <summary>
		/// Picks a spot on a ring layout around LastDropPosition, maxItemsInCircle spots per ring
		/// and radiusPerCicle per ring. A drop index of 1 becomes index 7, giving radius 0.35*(7/7)
		/// = 0.35; index 8 becomes 14, giving 0.7. Angle and radius are jittered slightly.
		/// </summary>
		private DropPoint GetDropPosFor(int index, int maxItemsInCircle, float radiusPerCicle) {
			// Gives up at index 64, so the recursive retries below are bounded.
			if (index >= 64) {
				return null;
			}
			int tryIndex = index + 1;
			
			// Offsetting the index by one ring's worth keeps even the first drop off the centre;
			// the integer division below then gives the ring number.
			index += maxItemsInCircle - 1;
			float randomMultiIndex = UnityEngine.Random.Range(0.98f, 1.02f);
			float randomMultiRadius = UnityEngine.Random.Range(0.8f, 1.2f);
			
			float circleSliceAngle = 360f / maxItemsInCircle;
			float radius = radiusPerCicle * (index / maxItemsInCircle);
			Vector3 radialDirection = Quaternion.AngleAxis(index * circleSliceAngle * randomMultiIndex, Vector3.up) * Vector3.forward;
			
			// Casts down 4 units from 1.4 above the candidate spot. On a miss, the next index is
			// tried.
			if(Physics.Raycast(LastDropPosition + radialDirection * radius * randomMultiRadius + Vector3.up * 1.4f, Vector3.down, out RaycastHit hit, 4f, dropRaycastMask, QueryTriggerInteraction.Ignore)) {
				return new DropPoint(hit.point, hit.normal);
			}else {
				return GetDropPosFor(tryIndex, maxItemsInCircle, radiusPerCicle);
			}
		}
		
		/// <summary>
		/// A ground hit point with its surface normal, used to place and tilt a dropped object.
		/// </summary>
		private class DropPoint {
			public Vector3 point;
			public Vector3 normal;
			public DropPoint(Vector3 point, Vector3 normal) {
				this.point = point;
				this.normal = normal;
			}
		}
		#endregion
		#endregion
		#region Equipment Functions

		#region Handheld Functions
		
		/// <summary>
		/// Selects a handheld slot. While an override is active, only the current index is
		/// accepted. The change trigger fires when the index changes or when forced. The animator
		/// class is set from the item in the slot, or the fallback when the slot is empty. Then
		/// every handheld slot is hidden and the chosen one shown.
		/// </summary>
		public void ChangeHandheld(int handheldIdx, bool forceAnimation = false) {
			if (handheldIdx != EquipmentHandheldIdx && HandheldOverrided) {
				return;
			}
			
			if (handheldIdx != EquipmentHandheldIdx || forceAnimation) {
				SurvivorAnimatorInstance.SetTriggerProperty(AnimationItemChangeTrigger);
			}
			
			EquipmentHandheldIdx = handheldIdx;
			// Throws when the index is outside EquipmentHandheldSlots or the Id has no matching
			// slot.
			EquipmentSlot newSlot = EquipmentSlots.Find(x => x.Id == EquipmentHandheldSlots[handheldIdx]);
			EquipmentItemRuntime itemInstance = newSlot.ItemInstance;
			SurvivorAnimatorInstance.SetIntegerProperty(AnimationItemClassClassInt, itemInstance == null ? AnimationItemClassFallback : itemInstance.Reference.AnimatorClass);
			SurvivorAnimatorInstance.SetFloatProperty(AnimationItemClassFloat, itemInstance == null ? AnimationItemClassFallback : itemInstance.Reference.AnimatorClass);

			
			foreach (string handheldSlotId in EquipmentHandheldSlots) {
				EquipmentSlots.Find(x => x.Id == handheldSlotId).SetActive(false);
			}
			EquipmentHandheldInstance = newSlot;
			newSlot.SetActive(true);
			
		}

		/// <summary>
		/// Runs each second and sets every handheld slot's Available flag to true.
		/// </summary>
		private void CheckHandheldAbility() {
			foreach(string handheldSlot in EquipmentHandheldSlots) {
				int statValue = (int)SurvivorHealthInstance.StatGetValue(handheldStat.Id);
				EquipmentSlot slot = EquipmentSlots.Find(x => x.Id == handheldSlot);
				slot.Available = true;
			}
		}

		/// <summary>
		/// Switches the animator to class 0 and hides all handheld slots. Until
		/// HandheldOverrideReset, ChangeHandheld rejects other indices. The lockId is stored for
		/// other code to read.
		/// </summary>
		public void HandheldOverrideStart(string lockId = "")
		{
			SurvivorAnimatorInstance.SetIntegerProperty(AnimationItemClassClassInt, 0);
			SurvivorAnimatorInstance.SetFloatProperty(AnimationItemClassFloat, 0f);

			foreach (string handheldSlot in EquipmentHandheldSlots)
			{
				EquipmentSlot slot = EquipmentSlots.Find(x => x.Id == handheldSlot);
				if (slot != null)
				{
					slot.SetActive(false);
				}
			}
			HandheldOverrided = true;
			HandheldOverridedLockId = lockId;
		}

		/// <summary>
		/// Clears the override and forces ChangeHandheld on the current index, which re-shows the
		/// slot and replays the change animation.
		/// </summary>
		public void HandheldOverrideReset()
		{
			HandheldOverrided = false;
			HandheldOverridedLockId = "";
			ChangeHandheld(EquipmentHandheldIdx, true);
		}
		/// <summary>
		/// Turns each extra graphic on when its Id equals the given id and off otherwise.
		/// </summary>
		public void ToggleOverrideGraphics(string id)
		{
			for (int i = 0; i < HandheldExtraGraphics.Count; i++)
			{
				HandheldExtraGraphics[i].Toggle(HandheldExtraGraphics[i].Id.Equals(id));
			}
		}
		
		#endregion
		
		#region Animation Functions

		#endregion
		#region Equipment Manipulation Functions

		#region Generic
		
		/// <summary>
		/// Equipping requires a held item that allows equipping and an existing, available slot.
		/// The item's EquipmentSlotId must be a substring of the slot Id, so one item slot Id can
		/// match several slots.
		/// </summary>
		public bool CanEquip(EquipmentItemRuntime item, string equipmentSlotId) {
			
			if(!ContainsItem(item) || item == null || !item.Reference.CanEquip) {
				return false;
			}
			
			EquipmentSlot slot = EquipmentSlots.Find(x => x.Id == equipmentSlotId);
			if(slot == null || !slot.Available || !equipmentSlotId.Contains(item.Reference.EquipmentSlotId)) {
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Moves an item into a slot. The item is first unequipped from any slot holding it. The
		/// slot's Equip then handles whatever is already in it. Afterwards every slot is refreshed,
		/// and the handheld is updated when the active handheld slot changed.
		/// </summary>
		public void Equip(EquipmentItemRuntime item, string equipmentSlotId) {
			if(!CanEquip(item, equipmentSlotId)) {
				return;
			}
			foreach(EquipmentSlot slot in EquipmentSlots) {
				if(slot.ItemInstance == item) {
					UnEquip(slot.Id);
					continue;
				}
			}
			EquipmentSlot equipmentSlot = EquipmentSlots.Find(x => x.Id == equipmentSlotId);

			// For slots other than tool, misc accessory and head slots, toggles one frostbite
			// treatment when the slot is empty and another when its current item is more than 0.8
			// wet. This happens before the new item goes in.
			if (!equipmentSlot.Id.StartsWith("slot_tool") && !equipmentSlot.Id.StartsWith("slot_misc_accessory") && !equipmentSlot.Id.StartsWith("slot_head")) {
				if(equipmentSlot.ItemInstance == null) {
					SurvivorHealthInstance.TreatmentToggle("risk_frostbite_risk_treatment_1");
				}else if(equipmentSlot.ItemInstance.ActualWetness > 0.8f) {
					SurvivorHealthInstance.TreatmentToggle("risk_frostbite_risk_treatment_2");
				}
			}
			equipmentSlot.Equip(item);
			
			EquipmentSlots.ForEach(x => x.Refresh());

			// When the target is the active handheld slot, the change trigger fires here and
			// ChangeHandheld then updates the animator class and slot visibility.
			if(equipmentSlotId == EquipmentHandheldSlots[EquipmentHandheldIdx]) {
				SurvivorAnimatorInstance.SetTriggerProperty(AnimationItemChangeTrigger);
				ChangeHandheld(EquipmentHandheldIdx);
			}
		}
		
		/// <summary>
		/// Expects an existing slot Id; a missing Id throws. Refreshes all slots and, for the
		/// active handheld slot, reapplies the handheld state.
		/// </summary>
		public void UnEquip(string equipmentSlotId) {
			EquipmentSlots.Find(x => x.Id == equipmentSlotId).Unequip();
			Debug.Log(equipmentSlotId);
			EquipmentSlots.ForEach(x => x.Refresh());

			if(equipmentSlotId == EquipmentHandheldSlots[EquipmentHandheldIdx]) {
				ChangeHandheld(EquipmentHandheldIdx);
			}
		}
		
		/// <summary>
		/// Returns null for an empty slot and throws for an unknown slot Id.
		/// </summary>
		public EquipmentItemRuntime GetItemInEquipmentSlot(string equipmentSlotId) {
			return EquipmentSlots.Find(x => x.Id == equipmentSlotId).ItemInstance;
		}
		
		#endregion
		#region Consumables
		
		/// <summary>
		/// Spices are never consumable. Spoiled food is refused only when its item sets
		/// FoodDecayedCantConsume.
		/// </summary>
		public bool CanConsume(EquipmentItemRuntime itemInstance) {
			if(!itemInstance.Reference.IsClass(EquipmentItem.ItemType.Consumable) || itemInstance.Reference.IsClass(EquipmentItem.ItemType.Consumable, EquipmentItem.ConsumableSubType.Spice) || (itemInstance.FoodIsSpoiled() && itemInstance.Reference.FoodDecayedCantConsume)) {
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Applies a consumable's effects in this order: custom health action, health restore,
		/// warmth, energy and calories, hydration, treatment log, wellbeing, afflictions, then a
		/// HUD message. Each stat notification shows the value times 100, rounded, and is skipped
		/// when that rounds to 0; for example, 0.123 shows as 12.
		/// </summary>
		private void ApplyConsumableStats(EquipmentItemRuntime itemInstance) {
			
			Action customAction = (itemInstance.Reference.actionOnConsume);
			float calorieValue = itemInstance.GetCaloriesRestore();
			float hydrationValue = itemInstance.GetHydrationRestore();
			float wellbeingValue = itemInstance.GetWellnessRestore();
			float energyValue = itemInstance.GetEnergyRestore();
			float warmthValue = itemInstance.GetWarmthRestore();
			
			SurvivorHealthInstance.TriggerHealthAction(customAction);
			
			// Health restoration applies only to drinks that restore hydration and to foods that
			// restore calories.
			if (itemInstance.Reference.ItemConsumableClass == EquipmentItem.ConsumableSubType.Drink) {
				if (hydrationValue > 0) {
					SurvivorHealthInstance.RestoreHealth(0.1f, 10f);
				}
			}else if(itemInstance.Reference.ItemConsumableClass == EquipmentItem.ConsumableSubType.Food) {
				if(calorieValue > 0) {
					SurvivorHealthInstance.RestoreHealth(0.15f, 10f);
				}
			}
			
			SurvivorHealthInstance.StatAddValue(warmthStat.Id, warmthValue);
			int warmthNotifyValue = Mathf.RoundToInt(warmthValue * 100);
			string warmthNotifyName = LocalizationManager.GetString(warmthStat.NameStringLocaleId);
			if (logConsume && warmthNotifyValue != 0) {
				UIHUDNotificationQueue.Instance.AddNotification(warmthNotifyValue + " " + warmthNotifyName, String.Empty, null);
			}
			
			SurvivorHealthInstance.StatAddValue(EnergyStat.Id, energyValue);
			int energyNotifyValue = Mathf.RoundToInt(energyValue * 100);
			string energyNotifyName = LocalizationManager.GetString(energyStat.NameStringLocaleId);
			if (logConsume && energyNotifyValue != 0) {
				UIHUDNotificationQueue.Instance.AddNotification(energyNotifyValue + " " + energyNotifyName, String.Empty, null);
			}
			
			SurvivorHealthInstance.StatAddValue(CaloriesStat.Id, calorieValue);
			int calorieNotifyValue = Mathf.RoundToInt(calorieValue * 100);
			string calorieNotifyName = LocalizationManager.GetString(CaloriesStat.NameStringLocaleId);
			if (logConsume && calorieNotifyValue != 0) {
				UIHUDNotificationQueue.Instance.AddNotification(calorieNotifyValue + " " + calorieNotifyName, String.Empty, null);
			}

			float bottleUsedPercent = 0f;
			
			if (itemInstance.Reference.Id == "water") {
				// Water is drunk only up to full hydration. With hydration at 0.7, hydrationValue
				// 0.5 and a full bottle, the needed fraction is (1-0.7)/0.5 = 0.6. The bottle
				// keeps 0.4, its container gains 0.15 decay, and hydration rises by 0.3.
				float drinkingCapacityLeft = (1f - SurvivorHealthInstance.StatGetValue(HydrationStat.Id)) / hydrationValue;
				bottleUsedPercent = Mathf.Min(itemInstance.drinkPercent, drinkingCapacityLeft);
				itemInstance.drinkPercent = Mathf.Clamp01(itemInstance.drinkPercent - bottleUsedPercent);
				if (itemInstance.containerItem != null) {
					// Get dirty while consumption
					itemInstance.containerItem.AddFixedDecay(bottleUsedPercent / 4f);
					Debug.Log(itemInstance.containerItem.ActualDecayLevel);
				}
				
				float value = bottleUsedPercent * hydrationValue;
				SurvivorHealthInstance.StatAddValue(HydrationStat.Id, value);
				int notifyValue = Mathf.RoundToInt(value * 100);
				string notifyName = LocalizationManager.GetString(HydrationStat.NameStringLocaleId);

				if (logConsume && notifyValue != 0) {
					UIHUDNotificationQueue.Instance.AddNotification(notifyValue + " " + notifyName, String.Empty, null);
				}
			}else {
				SurvivorHealthInstance.StatAddValue(HydrationStat.Id, hydrationValue);
				int notifyValue = Mathf.RoundToInt(hydrationValue * 100);
				string notifyName = LocalizationManager.GetString(HydrationStat.NameStringLocaleId);

				if (logConsume && notifyValue != 0) {
					UIHUDNotificationQueue.Instance.AddNotification(notifyValue + " " + notifyName, String.Empty, null);
				}
			}
			

			SurvivorHealthInstance.TreatmentLogConsumable(itemInstance.ReferenceId);
			
			
			// A fresh WellbeingAction with Id current_consume carries this item's wellbeing value.
			WellbeingAction wellbeingHungerPenalty = ScriptableObject.CreateInstance<WellbeingAction>();
			wellbeingHungerPenalty.Value = wellbeingValue;
			wellbeingHungerPenalty.Id = "current_consume";
			SurvivorHealthInstance.OnWellbeingEffect(wellbeingHungerPenalty);
			
			//consumable is poisonous add affliction
			if (itemInstance.Reference.Poisonous && itemInstance.Reference.poisonousAffliction != null) {
				// Poisonous items enable their affliction outright, while spoiled and raw food
				// only add 0.01 risk to their linked affliction.
				SurvivorHealthInstance.AfflictionEnable(itemInstance.Reference.poisonousAffliction.Id);
				GetComponent<SurvivorEffects>().PlayEffect(poisonousConsumeEffectId);
			}
			
			if(itemInstance.FoodIsSpoiled() && itemInstance.Reference.foodDecayedInfectionRisk != null) {
				SurvivorHealthInstance.AfflictionAddRisk(itemInstance.Reference.foodDecayedInfectionRisk.Id, 0.01f);
				GetComponent<SurvivorEffects>().PlayEffect(spoiledConsumeEffectId);
			}
            if (itemInstance.FoodIsRaw() && itemInstance.Reference.FoodRawInfectionRisk != null)
            {	
                SurvivorHealthInstance.AfflictionAddRisk(itemInstance.Reference.FoodRawInfectionRisk.Id, 0.01f);
                if(itemInstance.Reference.FoodRawInfectionRisk.Kind == Affliction.afflictionType.risk)
                {
					SurvivorHealthInstance.AfflictionAddRisk(itemInstance.Reference.FoodRawInfectionRisk.Id, bottleUsedPercent);
                }
                GetComponent<SurvivorEffects>().PlayEffect(spoiledConsumeEffectId);
            }

            // Drinks, food and herbs show the consumed message; every other consumable shows the
            // used message.
            if (itemInstance.Reference.IsClass(EquipmentItem.ItemType.Consumable, EquipmentItem.ConsumableSubType.Drink) ||
				itemInstance.Reference.IsClass(EquipmentItem.ItemType.Consumable, EquipmentItem.ConsumableSubType.Food) ||
				itemInstance.Reference.IsClass(EquipmentItem.ItemType.Consumable, EquipmentItem.ConsumableSubType.Herb)) {
				ConsumeNotifyHud(itemInstance);
			}else {
				UseNotifyHud(itemInstance);
			}
		}
		
		/// <summary>
		/// Consumes an item. Items that CanConsume rejects are refused with an error.
		/// noHealthActions skips all stat and affliction effects but still removes the item,
		/// reveals its info and plays the sound.
		/// </summary>
		public void Consume(EquipmentItemRuntime itemInstance, bool useAnimation = false, bool noHealthActions = false) {
			if(!CanConsume(itemInstance)) {
				Debug.LogError("Tried to consume item flagged as non-consumable");
				return;
			}
			
			if (!noHealthActions) {
				ApplyConsumableStats(itemInstance);
			}
			
			// dont remove item for water because its bottle
			if (itemInstance.ReferenceId != "water") {
				// A residue item is added with notifications. The consumed item is removed only
				// when droppable, so non-droppable consumables remain after use.
				if (itemInstance.Reference.residue != null) {
					CreateAndAddItem(itemInstance.Reference.residue, true);
				}
				if (itemInstance.Reference.Dropable) {
					RemoveItem(itemInstance);
				}
			}
			
			// Empty water bottle = item
			if(itemInstance.ReferenceId == "water" && itemInstance.drinkPercent < 0.01f) {
				// Water stays in the inventory while any is left. Below 1% the container item
				// comes back and the water item is removed.
				AddItem(itemInstance.containerItem);
				RemoveItem(itemInstance);
			}
			
			// Reveals the item's info for the food state it was in when consumed.
			RevealItemInfoAdd(itemInstance.Reference, itemInstance.GetFoodState());

			GetComponent<SurvivorAudio>().GenericPlay(itemInstance.Reference.soundOnConsume, true);
			
			PlaythroughManagerLogConsume(itemInstance, false);
		}
		
		/// <summary>
		/// Formats the localized consumed string with the item's display name, using the unrevealed
		/// name when the name is still hidden.
		/// </summary>
		public void ConsumeNotifyHud(EquipmentItemRuntime itemInstance) {
			if (itemInstance == null) {
				return;
			}
			
			string consumedString = LocalizationManager.GetString(localizationConsumed);
			
			if(logConsume) {
				UIHUDNotificationQueue.Instance.AddNotification(string.Format(consumedString, itemInstance.GetDisplayName(RevealItemNameCheck(itemInstance.Reference))), string.Empty, itemInstance.Reference.UiDisplayIcon);
			}
		}
		
		public void UseNotifyHud(EquipmentItemRuntime itemInstance) {
			if (itemInstance == null) {
				return;
			}
			
			string usedString = LocalizationManager.GetString(localizationUsed);
			
			if(logConsume) {
				UIHUDNotificationQueue.Instance.AddNotification(string.Format(usedString, itemInstance.GetDisplayName(RevealItemNameCheck(itemInstance.Reference))), string.Empty, itemInstance.Reference.UiDisplayIcon);
			}
		}
		
		#endregion
		#region Salting
		/// <summary>
		/// An item can be salted once, and only when its reference allows salting.
		/// </summary>
		public bool CanSalt(EquipmentItemRuntime itemInstance) {
			return !itemInstance.FoodStatSalted && itemInstance.Reference.SaltingAllowed;
		}
		public void Salt(EquipmentItemRuntime itemInstance) {
			if (CanSalt(itemInstance)) {
				itemInstance.AddSalt();

				SessionManager.Instance.StatsAddValue("cooking_used_meatsalting");
			}
		}
		#endregion
		#region Programs
		/// <summary>
		/// Adds session stats: the item's own tracking stat when set, a rounded value derived from
		/// caloriesRestore, and one liquid entry for drinks.
		/// </summary>
		private void PlaythroughManagerLogConsume(EquipmentItemRuntime itemInstance, bool isSub) {
			if(itemInstance.Reference.ConsumableOnConsumeSessionTrackingStat != string.Empty) {
				SessionManager.Instance.StatsAddValue(itemInstance.Reference.ConsumableOnConsumeSessionTrackingStat);
			}
			
			SessionManager.Instance.StatsAddValue(SessionTrackingOnCalories, Mathf.RoundToInt(itemInstance.Reference.caloriesRestore * 3000f / 3000f));
			
			if(itemInstance.Reference.ItemConsumableClass == EquipmentItem.ConsumableSubType.Drink) {
				SessionManager.Instance.StatsAddValue(SessionTrackingOnLiquid);
			}
		}
		#endregion
		#region Tools
		
		#endregion
		#region Weapons
		
		
		/// <summary>
		/// Loading is handled by the item; only ranged equipables are accepted, and anything else
		/// returns 0.
		/// </summary>
		public int GunAmmoLoad(EquipmentItemRuntime itemInstance, int value) {
			if (!itemInstance.Reference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Ranged)) {
				Debug.LogError("Tried to reload item that is not gun");
				return 0;
			}
			
			return itemInstance.AmmoLoad(value);
		}
		
		public int GunAmmoCount(EquipmentItemRuntime itemInstance) {
			if (!itemInstance.Reference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Ranged)) {
				Debug.LogError("Tried to reload item that is not gun");
				return 0;
			}
			return itemInstance.GunLoadedAmmo;
		}
		
		/// <summary>
		/// Unloads the gun and puts one new runtime item of the required ammo type into the
		/// inventory per unloaded round. Returns the round count.
		/// </summary>
		public int GunAmmoUnload(EquipmentItemRuntime itemInstance) {
			if (!itemInstance.Reference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Ranged)) {
				Debug.LogError("Tried to reload item that is not gun");
				return 0;
			}
			int count = itemInstance.AmmoUnload();
			
			for(int i=count-1; i>=0; i--) {
				EquipmentItemRuntime revertInstance = new EquipmentItemRuntime(itemInstance.Reference.GunAmmoRequirement);
				AddItem(revertInstance);
			}
			
			return count;
		}
		
		/// <summary>
		/// Returns any held instance of the gun's ammo item regardless of decay, or null.
		/// </summary>
		public EquipmentItemRuntime GetAmmoFor(EquipmentItemRuntime itemInstance) {
			return FindItem(itemInstance.Reference.GunAmmoRequirement, 1f);
		}
		
		public void AttachmentAdd(EquipmentItemRuntime itemInstance, EquipmentItemRuntime upgradeInstance) {
			if (!ContainsItem(upgradeInstance)) {
				return;
			}
		}
		
		public List<EquipmentItemRuntime> AttachmentGetList(EquipmentItemRuntime itemInstance) {
			return null;
		}
		
		public void AttachmentRemove(EquipmentItemRuntime itemInstance, EquipmentItemRuntime upgradeInstance) {
		}
		
		#endregion
		#region Decay/Wetness
		/// <summary>
		/// Applies a scaled fixed decay amount. For droppable items only, a broken equipable is
		/// unequipped and a non-consumable at full decay is removed. Non-droppable items stay where
		/// they are.
		/// </summary>
		public void DecayAddFixed(EquipmentItemRuntime itemInstance, float value, float multiplier = 1f) {
			value *= multiplier;
			itemInstance.AddFixedDecay(value);
			
			DecayWellbeing(itemInstance);
			
			if (itemInstance.Reference.Dropable) {
				if(itemInstance.Reference.IsClass(EquipmentItem.ItemType.Equipable)) {
					if (itemInstance.ActualDecayBroken) {
						TryUnequip(itemInstance);
					}
				}
				if (itemInstance.ActualDecayLevel >= 1 && !itemInstance.Reference.IsClass(EquipmentItem.ItemType.Consumable)) {
					RemoveItem(itemInstance);
				}
			}
		}

		/// <summary>
		/// Applies one tick of passive decay. When a consumable's spoiled state flips, it is taken
		/// out of the grid and re-placed, so stacking is checked again against its new state; if no
		/// room is found it is dropped. A broken equipable non-consumable is unequipped, and it is
		/// removed at full decay.
		/// </summary>
		public void DecayAddPassive(EquipmentItemRuntime itemInstance, bool inside, float multiplier = 1f)
		{	
			bool wasSpoiled = itemInstance.FoodIsSpoiled();
			
			itemInstance.AddPassiveDecay(multiplier);
			
			DecayWellbeing(itemInstance);
			
			
			if (itemInstance.Reference.IsClass(EquipmentItem.ItemType.Consumable)) {
				if(wasSpoiled != itemInstance.FoodIsSpoiled()) {
					OutputInGrid(itemInstance);
					if (InputInGrid(itemInstance, false) == false) {
						DropItem(itemInstance);
					}
				}
			}else {
				if(itemInstance.Reference.IsClass(EquipmentItem.ItemType.Equipable)) {
					if (itemInstance.ActualDecayBroken) {
						TryUnequip(itemInstance);
					}
				}
				if (itemInstance.ActualDecayLevel >= 1) {
					RemoveItem(itemInstance);
				}
			}
		}

		/// <summary>
		/// Applies use-driven decay. Once broken, tools other than clothing and fire starters play
		/// the broken sound and effect. Equipables are unequipped with a wellbeing penalty. Any
		/// non-consumable is removed, whatever its decay level.
		/// </summary>
		public void DecayAddActive(EquipmentItemRuntime itemInstance, bool inside = false, float multiplier = 1f) {
			itemInstance.AddActiveDecay(multiplier);
			if(itemInstance.ActualDecayBroken) {
				if (itemInstance.Reference.ItemEquipableClass != EquipmentItem.EquipableType.Clothing && !itemInstance.Reference.FireStartingPossible) {
					GetComponent<SurvivorAudio>().GenericPlay(itemInstance.Reference.BrokenAudioClip, false);
					GetComponent<SurvivorEffects>().PlayEffect(brokenToolEffectId);
				}
				
				if(itemInstance.Reference.IsClass(EquipmentItem.ItemType.Equipable)) {
					TryUnequip(itemInstance);
					DecayWellbeing(itemInstance);
				}
				if(!itemInstance.Reference.IsClass(EquipmentItem.ItemType.Consumable)) {
					RemoveItem(itemInstance);
				}
			}
		}
		
		/// <summary>
		/// Applies the item's decayed wellbeing action, but only for broken equipables.
		/// </summary>
		private void DecayWellbeing(EquipmentItemRuntime itemInstance) {
			if(itemInstance.Reference.IsClass(EquipmentItem.ItemType.Equipable)) {
				if (itemInstance.ActualDecayBroken) {
					SurvivorHealthInstance.OnWellbeingEffect(itemInstance.Reference.OnDecayedWellbeingAction);
				}
			}
		}
	
		#endregion
		#endregion
		#endregion
		#region Crafting Functions

		
		#endregion

		#region Revelation Functions

		#region Loot reveal
		/// <summary>
		/// Records each item and food-state pair once; the same item in another state is a separate
		/// entry.
		/// </summary>
		public void RevealItemInfoAdd(EquipmentItem itemReference, EquipmentItemRuntime.FoodState state) {
			
			if (RevealedInfoItems.Find(x => x.reference == itemReference && x.state == state) != null) {
				return;
			}
			RevealedInfoItems.Add(new EquipmentItemRuntime.ItemRevealable(itemReference, state));
		}
		public bool RevealItemRevealedCheck(EquipmentItem itemReference, EquipmentItemRuntime.FoodState state) {
			return RevealedInfoItems.Find(x => x.reference == itemReference && x.state == state) != null;
		}
		/// <summary>
		/// True when the item's info was revealed in any food state.
		/// </summary>
		public bool RevealItemRevealedCheckAnyState(EquipmentItem itemReference) {
			return RevealedInfoItems.Find(x => x.reference == itemReference) != null;
		}
		
		/// <summary>
		/// Only items that use description revealing are recorded, each once. Each new name adds
		/// one FloraNewPings.
		/// </summary>
		public void RevealItemName(EquipmentItem itemReference) {
			
			if (RevealedItemNames.Contains(itemReference)) {
				return;
			}else if (!itemReference.UseDescriptionRevealing)
			{
				return;
			}
			
			RevealedItemNames.Add(itemReference);
			FloraNewPings += 1;
		}

		/// <summary>
		/// A name counts as known when the item does not use revealing, when its linked check item
		/// is known (checked recursively), or when the name was revealed.
		/// </summary>
		public bool RevealItemNameCheck(EquipmentItem itemReference) {
			
			bool checkOtherItem = itemReference.UiNameUnrevealedCheckOther != null && RevealItemNameCheck(itemReference.UiNameUnrevealedCheckOther);
			return !itemReference.UseDescriptionRevealing || checkOtherItem || RevealedItemNames.Contains(itemReference);
		}

		/// <summary>
		/// Runs on every add, but only the first loot of an item is recorded. Journal items also
		/// show a big notification, when enabled, and add a ping.
		/// </summary>
		public void RevealItemLootAdd(EquipmentItem itemReference) {
			if (LootedInfoItems.Contains(itemReference)) {
				return;
			}
			LootedInfoItems.Add(itemReference);
			if (itemReference.UseJournalEntry) {
				string floraFoundString = LocalizationManager.GetString(localizationFloraEntry);
				
				if(logFloraReveal) {
					UIHUDNotificationBig.Instance.AddNotification(new EquipmentItemRuntime(itemReference).GetDisplayName(RevealItemNameCheck(itemReference)), floraFoundString, itemReference.UiDisplayIcon);
				}
				FloraNewPings += 1;
			}
		}
		public bool RevealItemDiscoveredCheck(EquipmentItem itemReference) {
			return LootedInfoItems.Contains(itemReference);
		}

		/// <summary>
		/// A listener is registered per item, and repeated listener and item pairs are ignored.
		/// With notifyOfPrevious, a matching item already held is reported right away.
		/// </summary>
		public void RegisterLootNotifyListener(IEquipmentLootListener instance, EquipmentItem item, bool notifyOfPrevious = false) {
			if(LootListeners == null) {
				LootListeners = new List<EquipmentLootListenerDescriptor>();
			}
			if(LootListeners.Any(x => x.ItemReference == item && x.ListenerReference == instance)) {
				return;
			}
			LootListeners.Add(new EquipmentLootListenerDescriptor(instance, item));

			if (notifyOfPrevious) {
				if (ContainsItem(item, 1f)) {
					EquipmentItemRuntime instanceInBackpack = FindItem(item, 1f);
					if(instanceInBackpack != null) {
						NotifyLootListeners(instanceInBackpack);
					}
				}
			}
		}
		/// <summary>
		/// Removes all of this listener's registrations; the overload below removes only the one
		/// for a given item.
		/// </summary>
		public void UnregisterLootNotifyListener(IEquipmentLootListener instance) {
			if (LootListeners == null) {
				LootListeners = new List<EquipmentLootListenerDescriptor>();
			}
			LootListeners.RemoveAll(x => x.ListenerReference == instance);
		}
		public void UnregisterLootNotifyListener(IEquipmentLootListener instance, EquipmentItem item) {
			if (LootListeners == null) {
				LootListeners = new List<EquipmentLootListenerDescriptor>();
			}
			LootListeners.RemoveAll(x => x.ListenerReference == instance && x.ItemReference == item);
		}
		
		/// <summary>
		/// Calls each listener registered for the item's reference.
		/// </summary>
		private void NotifyLootListeners(EquipmentItemRuntime itemInstance) {
			if (LootListeners == null) {
				LootListeners = new List<EquipmentLootListenerDescriptor>();
			}
			// Iterating from the end means removing the entry being visited, during its callback,
			// does not skip the entries still to come.
			for (int i = LootListeners.Count -1; i >= 0; i--) {
				if (itemInstance.Reference == LootListeners[i].ItemReference) {
					LootListeners[i].ListenerReference.OnSurvivorEquipmentLootNotify(itemInstance);
				}
			}
		}
		#endregion
		#endregion
		#region Interface Functions
		/// <summary>
		/// Runs through a coroutine because the view may first need to open before its contents are
		/// set.
		/// </summary>
		public void ShowBackpackInterface(EquipmentItem.BackpackCategory category, List<UIInventory.InventoryOutputDescriptor> inventoryOutputDescriptors, bool refreshUi = true, UnityAction onCloseCallback = null) {
			StartCoroutine(ShowBackpackRoutine(category, inventoryOutputDescriptors, refreshUi, onCloseCallback));
		}
		
		public void HideBackpackInterface() {
			GameEventMessage.SendEvent("UIGlobals_OnEscape");
		}
		
		/// <summary>
		/// When refreshUi is set, the routine opens the inventory on the given category and polls
		/// every 0.1 s of real time, which still advances when the game is paused, until the view
		/// is visible. It then sets the outputs, refreshes the category and installs the close
		/// callback.
		/// </summary>
		private IEnumerator ShowBackpackRoutine(EquipmentItem.BackpackCategory category, List<UIInventory.InventoryOutputDescriptor> inventoryOutputDescriptors, bool refreshUi = true, UnityAction onCloseCallback = null) {
			if (refreshUi) {
				UIInventory.instance.OverrideCategory = (int) category;
				GameEventMessage.SendEvent("UIGlobals_OnInventory");
				while (!UIInventory.instance.doozyView.IsVisible) {
					yield return new WaitForSecondsRealtime(0.1f);
				}
			}
			UIInventory.instance.SetInventoryOutputs(inventoryOutputDescriptors);
			UIInventory.instance.OnRefresh((int) category);
			UIInventory.instance.SetInteractableListener(onCloseCallback);
		}
		#endregion
		
		#region Callback Functions
		/// <summary>
		/// Scale equals the volume's diameter: with radius 10 and scent 0.3, the volume becomes 6
		/// across.
		/// </summary>
		private void UpdateScent() {
			scentAlertVolume.transform.localScale = Vector3.one * scentAlertVolumeRadius * 2f * ItemsGetScent();
		}
		/// <summary>
		/// Called once per environment minute. For each item it applies decay, moves the item's
		/// temperature toward the surroundings, and dries the item when warm or sheltered.
		/// Afterwards come snow wetness, scent and the overweight penalty.
		/// </summary>
		public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance) {
			// Walks backwards because decay can remove or drop items from ItemContainer during the
			// loop.
			for(int i=ItemContainer.Count-1; i>=0; i--) {
				EquipmentItemRuntime instance = ItemContainer[i];
				EquipmentItem itemReference = instance.Reference;
				
				float surroundingsTemperature = enviCoreInstance.GetComponent<EnvironmentModuleTemperature>().Evaluate(transform.position, true, false, 1f);
				// A positive surrounding temperature counts as inside for the decay calls.
				bool isInside = surroundingsTemperature > 0;
				
				// Worn clothing wears by 1/1440 per minute, one minute's share of a 1440-minute
				// day; everything else decays passively.
				if(itemReference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Clothing) && EquipmentSlots.Find(x => x.ItemInstance == instance) != null) {
					DecayAddActive(instance, isInside, 1f/1440);
				}else {
					DecayAddPassive(instance, isInside);
				}
				
				// Temperature moves one TemperatureDropSpeed step only when the whole step fits.
				// At 5 with speed 2 and surroundings 10, it becomes 7. At 9 the step would
				// overshoot, so it stays at 9.
				if (instance.ActualTemperature + itemReference.TemperatureDropSpeed < surroundingsTemperature) {
					instance.AddTemperature(itemReference.TemperatureDropSpeed);
				}else if(instance.ActualTemperature - itemReference.TemperatureDropSpeed > surroundingsTemperature) {
					instance.AddTemperature(-itemReference.TemperatureDropSpeed);
				}
				

				// Drying applies at or above 0 degrees, or while inside any volume.
				if(surroundingsTemperature >= 0f || SurvivorHealthInstance.IsInsideVolumes > 0) {
					if (itemReference.IsClass(EquipmentItem.ItemType.Equipable)) {
						AddWetness(instance, equippedDryingPerMinute);
					} else {
						AddWetness(instance, equippedDryingPerMinute * 10f);
					}
				}
			}
			
			EnvironmentModuleWeather enviWeather = enviCoreInstance.GetComponent<EnvironmentModuleWeather>();
			// add wetness for snow
			if (SurvivorHealthInstance.IsInsideVolumes == 0 && enviWeather.CurrentWeatherCondition) {
				// Snow wets worn items fully and carried items at one tenth, only outside all
				// volumes and while a weather condition is set.
				float snowAmount = enviWeather.CurrentWeatherCondition.SnowWetnessPerMinute;
				
				AddGlobalWetness(snowAmount, 0.1f);
			}
			
			UpdateScent();
			
			// The action fires when MinutesOverWeight is 0, 60, 120 and so on, and the counter
			// then advances.
			if (OverWeight) {
				if (MinutesOverWeight % 60 == 0) {
					SurvivorHealthInstance.TriggerHealthAction(overWeightAction);
				}
				MinutesOverWeight++;
			} else {
				MinutesOverWeight = 0;
			}
		}
		
		/// <summary>
		/// Averages wetness over worn clothing only; for example, items at 0.4 and 0.8 average 0.6,
		/// which is above 0.5 and applies the wet clothing wellbeing effect.
		/// </summary>
		public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance) {
			float averageWetness = 0f;
			int engine = 0;
			for (int i = 0; i < EquipmentSlots.Count; i++) {
				if (EquipmentSlots[i].ItemInstance != null && EquipmentSlots[i].ItemInstance.Reference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Clothing)) {
					float clothingItemEquippedWetness = EquipmentSlots[i].ItemInstance.ActualWetness;
					averageWetness += clothingItemEquippedWetness;
					engine++;
				}
			}
			averageWetness /= engine;
			averageWetness = Mathf.Clamp01(averageWetness);
			
			if(averageWetness > 0.5f) {
				SurvivorHealthInstance.OnWellbeingEffect(wellbeingWetClothing);
			}
		}
		
		public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance) {
			
		}


		/// <summary>
		/// Runs each second of scaled time while the component is enabled.
		/// </summary>
		private IEnumerator InventoryChecksRoutine() {
			while (enabled) {
				yield return new WaitForSeconds(1f);
				
				CheckHandheldAbility();
				
				// Casts down 3 units from 3 above the survivor against water layers. The hit lies
				// at the water surface, so the distance to it is the depth above the feet; at
				// depth 1.2, waterCheckValueToAdd*1.2 goes to worn items and a tenth of that to
				// carried ones.
				if(Physics.Raycast(transform.position + Vector3.up * 3f, Vector3.down, out RaycastHit hit, 3f, WaterCheckLayerMask)) {
					float distToGround = Vector3.Distance(transform.position, hit.point);
					AddGlobalWetness(waterCheckValueToAdd * distToGround, 0.1f);
				}
			}
		}
		#endregion
		#region Saving & Loading
		
		/// <summary>
		/// Rebuilds state from the survivorEquipment container, and returns without changes when
		/// none exists. Revealed, looted and named lists are replaced, with unknown Ids skipped.
		/// Items are then recreated, slots re-equipped, and items whose grid category could not
		/// place them are removed.
		/// </summary>
		void ISaveable.OnGameLoaded() {
			SaveContainer savedData = SaveManager.Instance.ReadContainer("survivorEquipment");
			if(savedData == null) {
				return;
			}
			
			// These three lists are cleared before refilling, but existing ItemContainer contents
			// are kept and the saved items are added to them.
			RevealedInfoItems.Clear();
			foreach (EquipmentItemRuntime.ItemRevealableSaveable sav in savedData.GetEntry<List<EquipmentItemRuntime.ItemRevealableSaveable>>("equipment_revealed")) {
				EquipmentItem item = ItemDatabase.Items.Find(x => x.Id == sav.reference);
				if (item) {
					RevealedInfoItems.Add(new EquipmentItemRuntime.ItemRevealable(item, sav.state));
				}
			}
			
			LootedInfoItems.Clear();
			List<string> temp = savedData.GetEntry<List<string>>("equipment_looted");//this is sometimes null
			if (temp != null) {
				foreach (string id in savedData.GetEntry<List<string>>("equipment_looted")) {
					EquipmentItem item = ItemDatabase.Items.Find(x => x.Id == id);
					if (item) {
						LootedInfoItems.Add(item);
					}
				}
			}
			
			RevealedItemNames.Clear();
			List<string> temp2 = savedData.GetEntry<List<string>>("equipment_named");//this is sometimes null
			if (temp2 != null) {
				foreach (string id in savedData.GetEntry<List<string>>("equipment_named")) {
					EquipmentItem item = ItemDatabase.Items.Find(x => x.Id == id);
					if (item) {
						RevealedItemNames.Add(item);
					}
				}
			}
			// loadedItems mirrors the saved list one to one, with null for unknown Ids, so slot
			// indices saved in OnGameSaving still point at the right item.
			List<EquipmentItemRuntime> loadedItems = new List<EquipmentItemRuntime>();
			foreach (EquipmentItemRuntime.Saveable item in savedData.GetEntry<List<EquipmentItemRuntime.Saveable>>("equipment_contents")) {
				EquipmentItem itemReference = ItemDatabase.Items.Find(x => x.Id.Equals(item.referenceId));
				if (itemReference == null) {
					loadedItems.Add(null);
					continue;
				}
				// The item is added without grid placement; SetupFromSave then restores its state,
				// including the saved grid position used below.
				EquipmentItemRuntime runtimeInstance = CreateAndAddItem(itemReference, false, true);
				loadedItems.Add(runtimeInstance);
				runtimeInstance.SetupFromSave(item, ItemDatabase);
				
				// Restore Position Correctly if backpack ready
				if (item.lastGridSizeX == runtimeInstance.Reference.backpackSizeX && item.lastGridSizeY == runtimeInstance.Reference.backpackSizeY) {
					// When the saved footprint matches, the item is written back at its saved cell
					// without an occupancy check.
					UpdateGridPos(runtimeInstance, runtimeInstance.inventoryGridPositionX, runtimeInstance.inventoryGridPositionY);
				} else {
					// cause of changed version grid could no longer fit backpacks, then drop oversized
					if (InputInGrid(runtimeInstance, false) == false) {
						DropItem(runtimeInstance);
					}
				}
			}
			// A slot entry of -1 means empty; any other value indexes loadedItems.
			foreach (EquipmentSlot slot in EquipmentSlots) {
				int oldSlotContentId = savedData.GetEntry<int>(slot.Id);
				if (oldSlotContentId >= 0) {
					Equip(loadedItems[oldSlotContentId], slot.Id);
				}
			}
			// Items with a grid category but no position, because no placement succeeded, are
			// removed; walking backwards keeps the indices valid as items go.
			for(int i=ItemContainer.Count - 1; i >= 0; i--) {
				bool needsToSort = ItemContainer[i].Reference.backpackDisplayCategory != EquipmentItem.BackpackCategory.None;
				needsToSort = needsToSort && (ItemContainer[i].inventoryGridPositionX < 0 || ItemContainer[i].inventoryGridPositionY < 0);
				if(needsToSort) {
					RemoveItem(ItemContainer[i]);
				}
			}
		}
		
		/// <summary>
		/// Writes the inventory under survivorEquipment: items in a fixed order, one entry per slot
		/// Id, plus the revealed, looted and named lists by item Id.
		/// </summary>
		void ISaveable.OnGameSaving() {
			SaveContainer saveContainer = new SaveContainer("survivorEquipment");

			List<EquipmentItemRuntime.Saveable> itemsList = new List<EquipmentItemRuntime.Saveable>();
			
			// Hidden-category items are written first; the sort keeps the existing order within
			// each group. Slot entries index this same sorted list, matching loadedItems on load.
			List<EquipmentItemRuntime> sortedItems = ItemContainer.OrderByDescending(x =>x.Reference.backpackDisplayCategory == EquipmentItem.BackpackCategory.Hidden).ToList();
			sortedItems.ForEach(x => itemsList.Add(new EquipmentItemRuntime.Saveable(x)));
			
			saveContainer.SetEntry("equipment_contents", itemsList);
			foreach (EquipmentSlot slot in EquipmentSlots) {
				if (slot.ItemInstance != null) {
					// Stores the slot's item as an index into sortedItems, or -1 for an empty
					// slot.
					saveContainer.SetEntry(slot.Id, sortedItems.IndexOf(slot.ItemInstance));
				} else {
					saveContainer.SetEntry(slot.Id, -1);
				}
			}
			
			List<EquipmentItemRuntime.ItemRevealableSaveable> revealList = new List<EquipmentItemRuntime.ItemRevealableSaveable>();
			RevealedInfoItems.ForEach(x => revealList.Add(new EquipmentItemRuntime.ItemRevealableSaveable(x.reference, x.state)));
			saveContainer.SetEntry("equipment_revealed", revealList);
			
			List<string> lootedList = new List<string>();
			LootedInfoItems.ForEach(x => lootedList.Add(x.Id));
			saveContainer.SetEntry("equipment_looted", lootedList);
			
			List<string> namedList = new List<string>();
			RevealedItemNames.ForEach(x => namedList.Add(x.Id));
			saveContainer.SetEntry("equipment_named", namedList);

			SaveManager.Instance.UpdateSave(saveContainer);
		}
		#endregion

		/// <summary>
		/// Layout of one backpack category. grid is rebuilt in OnEnable as slotsY rows of slotsX
		/// cell lists. stackingMax caps the items per cell, and the default of 1 prevents stacking.
		/// InterfacePings lists items added with pings and loses them when they leave the grid.
		/// </summary>
		[Serializable]
		public class CategoryDescriptor {
			public EquipmentItem.BackpackCategory type;
			public int slotsX;
			public int slotsY;
			public List<List<List<EquipmentItemRuntime>>> grid;
			public int stackingMax = 1;
			public List<EquipmentItemRuntime> InterfacePings { get; set; } = new List<EquipmentItemRuntime>();
		}
	}
}
