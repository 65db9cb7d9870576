/*
 * Keeps the changing state of one item instance on top of its shared EquipmentItem asset: decay,
 * weight, wetness, temperature, scent, cooking, salting, curing, loaded ammo, grid position and an
 * optional nested container item. Most derived values start from GetFoodState, which turns cooking
 * level and condition into Raw, Burned, Spoiled or Default. The weight, name, color and restore
 * getters then pick per-state numbers from the asset. Decay goes through AddPassiveDecay or
 * AddActiveDecay into AddFixedDecay, which applies salting before the clamped ActualDecayLevel
 * setter. Saveable mirrors the fields for persistence, and SetupFromSave rebuilds an instance from
 * it by looking assets up by Id.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using static MelleLio.Game.Survivor.Equipment.EquipmentItemRuntime;

namespace MelleLio.Game.Survivor.Equipment
{
	public class EquipmentItemRuntime
	{
		[ShowInInspector, ReadOnly]
		private EquipmentItem reference;

		/// <summary>
		/// Runs from 0 for a new item to 1 for a broken one; the food checks compute condition as 1
		/// minus this value.
		/// </summary>
		[ShowInInspector, ReadOnly]
		private float actualDecayLevel;

		/// <summary>
		/// Base weight, before the burned or spoiled reduction that GetActualWeight applies.
		/// </summary>
		[ShowInInspector, ReadOnly]
		private float actualWeight;

		[ShowInInspector, ReadOnly]
		private float actualWetness;

		[ShowInInspector, ReadOnly]
		private float actualTemperature;

		[ShowInInspector, ReadOnly]
		private float actualScent;

		/// <summary>
		/// Cooking progress, compared against the asset's raw and burned cooking thresholds; it is
		/// not clamped.
		/// </summary>
		[ShowInInspector, ReadOnly]
		private float foodStatCooked;

		[ShowInInspector, ReadOnly]
		private bool foodStatSalted;

		[ShowInInspector, ReadOnly]
		private float materialSkinCured;

		[ShowInInspector, ReadOnly]
		private int gunLoadedAmmo;

		public int inventoryGridPositionX;
		public int inventoryGridPositionY;

		/// <summary>
		/// Item held inside this one; Saveable and SetupFromSave handle it recursively.
		/// </summary>
		public EquipmentItemRuntime containerItem;

		public float drinkPercent = 1;

		public EquipmentItem Reference
		{
			get { return reference; }
		}

		public string ReferenceId
		{
			get { return Reference.Id; }
		}

		public float ActualDecayLevel
		{
			get { return actualDecayLevel; }
			// Clamped to 0..1, so adding decay past 1 stops at 1 and ActualDecayBroken becomes
			// true.
			set { actualDecayLevel = Mathf.Clamp01(value); }
		}

		public bool ActualDecayBroken
		{
			get { return ActualDecayLevel >= 1; }
		}

		/// <summary>
		/// The getter returns the state-adjusted weight from GetActualWeight, while the setter
		/// stores the base weight.
		/// </summary>
		public float ActualWeight
		{
			get { return GetActualWeight(); }
			set { actualWeight = value; }
		}

		public float ActualWetness
		{
			get { return actualWetness; }
			set { actualWetness = Mathf.Clamp01(value); }
		}

		public float ActualTemperature
		{
			get { return actualTemperature; }
			set { actualTemperature = value; }
		}

		public float ActualScent
		{
			get { return actualScent; }
			set { actualScent = Mathf.Clamp01(value); }
		}

		public float FoodStatCooked
		{
			get { return foodStatCooked; }
			set { foodStatCooked = value; }
		}

		public bool FoodStatSalted
		{
			get { return foodStatSalted; }
			set { foodStatSalted = value; }
		}

		public float MaterialSkinCured
		{
			get { return materialSkinCured; }

			set
			{
				// Reaching 1 swaps the asset for its curing result and keeps all other runtime
				// state; with no result item the reference stays as it is.
				materialSkinCured = Mathf.Clamp01(value);

				if (materialSkinCured >= 1 && reference.CuringResultItem)
				{
					reference = reference.CuringResultItem;
				}
			}
		}

		public int GunLoadedAmmo
		{
			get { return gunLoadedAmmo; }
			set { gunLoadedAmmo = value; }
		}

		// Metody

		public EquipmentItemRuntime(EquipmentItem reference)
		{
			this.reference = reference;
			// Sets the base weight first, so non-consumables keep the asset weight; consumables
			// are rerolled just below.
			ActualWeight = reference.Weight;

			if (reference.IsClass(EquipmentItem.ItemType.Consumable))
			{
				ActualWeight = UnityEngine.Random.Range(reference.Weight, reference.weightRandomMax);
			}

			if (reference.IsClass(EquipmentItem.ItemType.Equipable))
			{
				// StartingCondition is a condition range, so it is turned into decay: a range of
				// (0.6, 0.9) yields a decay between 0.1 and 0.4.
				ActualDecayLevel = 1f - UnityEngine.Random.Range(reference.StartingCondition.x, reference.StartingCondition.y);
			}
			else
			{
				actualDecayLevel = 0;
			}

			ActualScent = reference.HasScent ? reference.ScentValue : 0;
		}

		EquipmentItemRuntime()
		{
		}

		public EquipmentItemRuntime Clone()
		{
			// Shallow copy: the clone shares the asset and the same containerItem instance with
			// the original.
			return (EquipmentItemRuntime) MemberwiseClone();
		}

		public void SwitchReference(EquipmentItem newRef)
		{
			// Replaces only the asset; decay, weight and every other runtime value stay as they
			// are.
			reference = newRef;
		}

		public void SetupFromSave(Saveable save, EquipmentItemBundle refDatabase)
		{
			// The first bundle item with a matching Id becomes the asset.
			var itemRef = refDatabase.Items.Find(x => x.Id == save.referenceId);
			reference = itemRef;

			// Writes the private fields directly, skipping the setter clamps and the curing swap;
			// only wetness goes through its clamping setter.
			actualDecayLevel = save.actualDecayLevel;
			actualWeight = save.actualWeight;
			ActualWetness = save.actualWetness;
			actualTemperature = save.actualTemperature;
			actualScent = save.actualScent;
			foodStatCooked = save.foodStatCooked;
			foodStatSalted = save.foodStatSalted;
			materialSkinCured = save.materialSkinCured;
			gunLoadedAmmo = save.gunLoadedAmmo;

			inventoryGridPositionX = save.inventoryGridPositionX;
			inventoryGridPositionY = save.inventoryGridPositionY;

			drinkPercent = save.drinkPercent;

			if (save.containerItem != null)
			{
				var containerReference = refDatabase.Items.Find(x => x.Id == save.containerItem.referenceId);
				// The constructor rolls random weight and condition, but the SetupFromSave call
				// right after overwrites them with the saved values.
				containerItem = new EquipmentItemRuntime(containerReference);

				containerItem.SetupFromSave(save.containerItem, refDatabase);
			}
		}

		public string GetDisplayName(bool revealed = true)
		{
			// Each later state check replaces the name set by an earlier one. Raw and burned names
			// apply whether or not the item is revealed, while the spoiled name picks its revealed
			// or unrevealed form.
			string displayName = revealed ? Reference.UiNameString : Reference.UiNameUnrevealed;

			if (GetFoodState() == FoodState.Raw && !string.IsNullOrEmpty(reference.FoodRawNameString))
			{
				displayName = reference.FoodRawNameString;
			}

			if (GetFoodState() == FoodState.Burned && !string.IsNullOrEmpty(reference.FoodBurnedNameString))
			{
				displayName = reference.FoodBurnedNameString;
			}

			if (GetFoodState() == FoodState.Spoiled && !string.IsNullOrEmpty(reference.FoodDecayedNameString))
			{
				displayName = revealed ? reference.FoodDecayedNameString : Reference.FoodDecayedUnrevealedNameString;
			}

			return displayName;
		}

		public float GetActualWeight()
		{
			var weight = actualWeight;

			// Only one food state holds at a time, so at most one factor applies: a spoiled herb
			// with base weight 2 weighs 1, and other burned or spoiled food with weight 2 weighs
			// 1.8.
			var isHerbItem = Reference.IsClass(EquipmentItem.ItemType.Consumable, EquipmentItem.ConsumableSubType.Herb);
			if (GetFoodState() == FoodState.Burned)
			{
				weight *= 0.9f;
			}

			if (GetFoodState() == FoodState.Spoiled)
			{
				weight *= isHerbItem ? .5f : 0.9f;
			}

			return weight;
		}

		public float GetCaloriesRestore()
		{
			var hungerRestore = reference.caloriesRestore;

			if (GetFoodState() == FoodState.Raw)
			{
				hungerRestore = reference.foodRawCalorieRestore;
			}

			if (GetFoodState() == FoodState.Burned)
			{
				hungerRestore = reference.foodBurnedCalorieRestore;
			}

			if (GetFoodState() == FoodState.Spoiled)
			{
				hungerRestore = reference.foodDecayedCalorieRestore;
			}

			// Fixed mode returns the state value unchanged. Otherwise the value is scaled by the
			// base weight, so 0.3 times weight 2 gives 0.6, and the result is clamped to 0..1.
			return Mathf.Clamp01(reference.caloriesRestoreMode == EquipmentItem.CalorieRestoreMode.Fixed ? hungerRestore : (hungerRestore * actualWeight));
		}

		public float GetHydrationRestore()
		{
			// GetFoodState returns a single state, so the order of these checks does not matter;
			// Default falls through to the asset's normal value.
			if (GetFoodState() == FoodState.Raw) { return reference.foodRawHydration; }
			if (GetFoodState() == FoodState.Burned) { return reference.foodBurnedHydration; }
			if (GetFoodState() == FoodState.Spoiled) { return reference.foodDecayedHydration; }

			return reference.hydrationRestore;
		}

		public float GetWellnessRestore()
		{
			if (GetFoodState() == FoodState.Raw) { return reference.foodRawWellbeing; }
			if (GetFoodState() == FoodState.Burned) { return reference.foodBurnedWellbeing; }
			if (GetFoodState() == FoodState.Spoiled) { return reference.foodDecayedWellbeing; }

			return reference.wellbeingRestore;
		}

		public float GetEnergyRestore()
		{
			if (GetFoodState() == FoodState.Raw) { return reference.foodRawEnergy; }
			if (GetFoodState() == FoodState.Burned) { return reference.foodBurnedEnergy; }
			if (GetFoodState() == FoodState.Spoiled) { return reference.foodDecayedEnergy; }

			return reference.energyRestore;
		}

		public int GetMinutesToDecay()
		{
			// The passive rate is read as hours and converted to minutes; raw or burned food uses
			// its own hour count instead, and spoiled food reports 0.
			float minutesToDecay = reference.DecayRatePassiveOutside * 60;

			if (GetFoodState() == FoodState.Raw) { minutesToDecay = reference.foodRawHoursToDecay * 60; }
			if (GetFoodState() == FoodState.Burned) { minutesToDecay = reference.foodBurnedHoursToDecay * 60; }
			if (GetFoodState() == FoodState.Spoiled) { return 0; }

			var decayMultiplier = 1f - ActualDecayLevel;
			float saltingMultiplier = FoodStatSalted && Reference.SaltingAllowed ? Reference.SaltingDecayMultiplier : 1f;

			// Scales by the remaining condition and divides by the salting multiplier, to match
			// AddFixedDecay, which multiplies each decay step by it. For example, 10 hours is 600
			// minutes, decay 0.25 leaves 450, and a multiplier of 0.5 doubles that to 900.
			return Mathf.RoundToInt(minutesToDecay * decayMultiplier * (1f / saltingMultiplier));
		}

		public float GetWarmthRestore()
		{
			return Reference.FoodWarmingAllowed && ActualTemperature >= Reference.FoodWarmingTemperatureTreshold ? reference.FoodWarmWarmthBonus : 0;
		}

		public Color GetFoodStatusColor(Color foodTintRaw, Color foodTintCooked, Color foodTintBurned, Color foodTintSpoiled)
		{
			if (!Reference.IsClass(EquipmentItem.ItemType.Consumable))
			{
				return Color.white;
			}

			if (Reference.Id == "water")
			{
				return Color.white;
			}

			// Cooking fraction toward the raw threshold: with a threshold of 0.5 and cooked at
			// 0.25, the color sits halfway between the raw and cooked tints.
			var glowMultiplier = Mathf.Clamp01(FoodStatCooked / Reference.foodRawCookingTreshold);
			var stateColor = Color.Lerp(foodTintRaw, foodTintCooked, glowMultiplier);

			var lerpLength = Reference.foodBurnedCookingTreshold - Reference.foodRawCookingTreshold;

			if (glowMultiplier >= 1 && Reference.FoodAllowBurnedStats)
			{
				// Past the raw threshold, the color moves toward burned across the span between
				// the two thresholds. With thresholds 0.5 and 0.9 and cooked at 0.7, this gives
				// 0.2 over 0.4, halfway from cooked to burned.
				var burnedGlowMultiplier = Mathf.Clamp01(FoodStatCooked - Reference.foodRawCookingTreshold);
				stateColor = Color.Lerp(foodTintCooked, foodTintBurned, Mathf.Clamp01(burnedGlowMultiplier / lerpLength));
			}

			// Spoiling overrides any cooking tint once condition is at or below the decayed
			// threshold.
			if (1f - ActualDecayLevel <= Reference.FoodDecayedConditionTreshold && Reference.FoodAllowDecayedStats)
			{
				stateColor = foodTintSpoiled;
			}

			stateColor = new Color(stateColor.r, stateColor.g, stateColor.b, 1);

			return stateColor;
		}

		/// <summary>
		/// Same rules as GetFoodStatusColor, but it snaps to whole tints instead of blending.
		/// Non-consumable crafting items blend from white to the cooked tint by their skin-cured
		/// fraction.
		/// </summary>
		public Color GetFoodStatusColorFixed(Color foodTintRaw, Color foodTintCooked, Color foodTintBurned, Color foodTintSpoiled)
		{
			if (!Reference.IsClass(EquipmentItem.ItemType.Consumable))
			{
				var mainColor = new Color(foodTintCooked.r, foodTintCooked.g, foodTintCooked.b, 1);

				if (reference.IsClass(EquipmentItem.ItemType.Crafting))
				{
					return Color.Lerp(Color.white, mainColor, MaterialSkinCured);
				}

				return Color.white;
			}

			if (Reference.Id == "water")
			{
				return Color.white;
			}

			var lerpLength = Reference.foodBurnedCookingTreshold - Reference.foodRawCookingTreshold;

			var glowMultiplier = Mathf.Clamp01(FoodStatCooked / Reference.foodRawCookingTreshold);
			var stateColor = glowMultiplier >= 1 ? foodTintCooked : foodTintRaw;

			if (glowMultiplier >= 1 && Reference.FoodAllowBurnedStats)
			{
				var burnedGlowMultiplier = Mathf.Clamp01(FoodStatCooked - Reference.foodRawCookingTreshold);
				// Shows the burned tint only once cooking has fully crossed the burned span;
				// anything short of that stays cooked.
				stateColor = Mathf.Clamp01(burnedGlowMultiplier / lerpLength) >= 1 ? foodTintBurned : foodTintCooked;
			}

			if (1f - ActualDecayLevel <= Reference.FoodDecayedConditionTreshold && Reference.FoodAllowDecayedStats)
			{
				stateColor = foodTintSpoiled;
			}

			stateColor = new Color(stateColor.r, stateColor.g, stateColor.b, 1);

			return stateColor;
		}

		public bool FoodIsRaw()
		{
			return Reference.IsClass(EquipmentItem.ItemType.Consumable) && Reference.foodAllowRawStats && FoodStatCooked < Reference.foodRawCookingTreshold;
		}

		public bool FoodIsSpoiled()
		{
			// Requires an asset that tracks condition, and uses a strict less-than where the color
			// methods use at-or-below.
			return Reference.IsClass(EquipmentItem.ItemType.Consumable) && Reference.FoodAllowDecayedStats && Reference.HasCondition && 1f - ActualDecayLevel < Reference.FoodDecayedConditionTreshold;
		}

		public bool FoodIsBurned()
		{
			return Reference.IsClass(EquipmentItem.ItemType.Consumable) && Reference.FoodAllowBurnedStats && FoodStatCooked > Reference.foodBurnedCookingTreshold;
		}

		public FoodState GetFoodState()
		{
			// Each later match overwrites the earlier one, so Spoiled beats Burned and Burned
			// beats Raw; with no match the state is Default.
			var foodState = FoodState.Default;

			if (FoodIsRaw())
			{
				foodState = FoodState.Raw;
			}

			if (FoodIsBurned())
			{
				foodState = FoodState.Burned;
			}

			if (FoodIsSpoiled())
			{
				foodState = FoodState.Spoiled;
			}

			return foodState;
		}

		public void AddFixedDecay(float value)
		{
			// A broken item ignores further positive decay but still accepts negative values,
			// which lower the level.
			if (ActualDecayLevel >= 1 && value > 0)
			{
				return;
			}

			// Salting scales only the Food subtype: a step of 0.01 with a multiplier of 0.5 adds
			// 0.005.
			if (Reference.IsClass(EquipmentItem.ItemType.Consumable, EquipmentItem.ConsumableSubType.Food))
			{
				float saltingMultiplier = FoodStatSalted && Reference.SaltingAllowed ? Reference.SaltingDecayMultiplier : 1f;
				value *= saltingMultiplier;
			}

			ActualDecayLevel += value;
		}

		public void AddPassiveDecay(float multiplier = 1)
		{
			// A zero passive rate means no passive decay, which also keeps the divisions below
			// from dividing by zero.
			if (!reference.HasCondition || Reference.DecayRatePassiveOutside == 0)
			{
				return;
			}

			if (Reference.IsClass(EquipmentItem.ItemType.Consumable))
			{
				if (FoodIsRaw() && Reference.foodAllowRawStats && Reference.foodRawHoursToDecay > 0)
				{
					// Each call adds the multiplier divided by hours times 60, so with 10 hours
					// and a multiplier of 1 it takes 600 calls to go from 0 to 1. Raw and burned
					// food use their own hour counts when these are above zero.
					AddFixedDecay(multiplier / Reference.foodRawHoursToDecay / 60);
				}
				else if (FoodIsBurned() && Reference.FoodAllowBurnedStats && Reference.foodBurnedHoursToDecay > 0)
				{
					AddFixedDecay(multiplier / Reference.foodBurnedHoursToDecay / 60);
				}
				else
				{
					AddFixedDecay(multiplier / Reference.DecayRatePassiveOutside / 60);
				}
			}
			else
			{
				AddFixedDecay(multiplier / Reference.DecayRatePassiveOutside / 60);
			}
		}

		public void AddActiveDecay(float multiplier = 1)
		{
			if (!reference.HasCondition)
			{
				return;
			}

			// The in-use rate is used as a direct step per call, with no hours conversion.
			AddFixedDecay(Reference.DecayRateInUseOutside * multiplier);
		}

		public void AddSalt()
		{
			// Salting is set to whether the asset allows it, so it is cleared on items that do
			// not.
			if (reference.SaltingAllowed)
			{
				foodStatSalted = true;
			}
			else
			{
				foodStatSalted = false;
			}
		}

		public void AddWetness(float value)
		{
			// Items without wetness are reset to 0 instead of changed; temperature, reset to 8,
			// and scent, reset to 0, follow the same pattern below.
			if (Reference.HasWetness)
			{
				ActualWetness += value;
			}
			else
			{
				ActualWetness = 0;
			}
		}

		public void AddTemperature(float value)
		{
			if (Reference.HasTemperature)
			{
				ActualTemperature += value;
			}
			else
			{
				ActualTemperature = 8;
			}
		}

		public void AddScent(float value)
		{
			if (Reference.HasScent)
			{
				ActualScent += value;
			}
			else
			{
				ActualScent = 0;
			}
		}

		public int AmmoLoad(int value)
		{
			// Loads only up to the magazine size and returns how many rounds were taken: with size
			// 6, 4 loaded and 5 asked, it takes 2 and leaves 6 loaded.
			if (gunLoadedAmmo + value > Reference.GunAmmoMagazineSize)
			{
				value -= (gunLoadedAmmo + value) - reference.GunAmmoMagazineSize;
			}

			gunLoadedAmmo += value;

			return value;
		}

		public int AmmoUnload()
		{
			var temp = gunLoadedAmmo;
			gunLoadedAmmo = 0;
			return temp;
		}

		public bool AmmoUse()
		{
			if (gunLoadedAmmo > 0)
			{
				gunLoadedAmmo -= 1;
				return true;
			}

			return false;
		}

		public class ItemRevealable
		{
			public EquipmentItem reference;
			public FoodState state;

			public ItemRevealable(EquipmentItem reference, FoodState state)
			{
				this.reference = reference;
				this.state = state;
			}
		}

		public class ItemRevealableSaveable
		{
			public string reference;
			public FoodState state;

			public ItemRevealableSaveable()
			{
			}

			public ItemRevealableSaveable(EquipmentItem reference, FoodState state)
			{
				this.reference = reference.Id;
				this.state = state;
			}
		}

		// Nested Types

		public enum FoodState
		{
			Default,
			Raw,
			Burned,
			Spoiled
		}

		/// <summary>
		/// Plain-data copy of an item for saving; the asset is stored by Id and a nested container
		/// item is saved recursively.
		/// </summary>
		public class Saveable
		{
			public string referenceId;

			public float actualDecayLevel;
			public float actualWeight;
			public float actualWetness;
			public float actualTemperature;
			public float actualScent;

			public float foodStatCooked;
			public bool foodStatSalted;

			public float materialSkinCured;
			public int gunLoadedAmmo;

			// inventory specific data
			public int inventoryGridPositionX;
			public int inventoryGridPositionY;

			/// <summary>
			/// Size of the item's backpack grid at save time; SetupFromSave does not read it back.
			/// </summary>
			public int lastGridSizeX;
			public int lastGridSizeY;

			public EquipmentItemRuntime.Saveable containerItem;

			public float drinkPercent = 1;
			public bool residueLeft = true;

			// Metody

			public Saveable()
			{
			}

			public Saveable(EquipmentItemRuntime original)
			{
				referenceId = original.ReferenceId;
				// As a nested class it reads the private fields directly, so the saved weight is
				// the base weight rather than the state-adjusted one.
				actualDecayLevel = original.actualDecayLevel;
				actualWeight = original.actualWeight;
				actualWetness = original.actualWetness;
				actualTemperature = original.actualTemperature;
				actualScent = original.actualScent;
				foodStatCooked = original.foodStatCooked;
				foodStatSalted = original.foodStatSalted;
				materialSkinCured = original.materialSkinCured;
				gunLoadedAmmo = original.gunLoadedAmmo;

				lastGridSizeX = original.reference.backpackSizeX;
				lastGridSizeY = original.reference.backpackSizeY;
				inventoryGridPositionX = original.inventoryGridPositionX;
				inventoryGridPositionY = original.inventoryGridPositionY;

				drinkPercent = original.drinkPercent;

				if (original.containerItem != null)
				{
					containerItem = new Saveable(original.containerItem);
				}
			}
		}
	}
}
