/*
 * Interaction logic holding a fuel amount in item sub-units and an optional inserted canister
 * item. The amount is seeded at random on Start and on new game. FillSource adds to it only while
 * a canister is inserted and caps it at the maximum. Deinitialize drops the canister.
 */
using MelleLio.Engine.Localization;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using UnityEngine;

public class FuelSource : InteractionLogic, INewgameListener
{
	[TitleAttribute("Interaction Logic - Fuel Source", null, TitleAlignments.Left, true, true)]
	[SerializeField, Required]
	EquipmentItem fuelItemSub;
	/// <summary>
	/// The inspector constraints keep the minimum no larger than the maximum.
	/// </summary>
	[SerializeField, MaxValue("$maxFuelItemSub")]
	int minFuelItemSub;
	[SerializeField, MinValue("$minFuelItemSub")]
	int maxFuelItemSub;
	[SerializeField]
	bool allowInput;

	public EquipmentItem FuelItemSub
	{
		get
		{
			return fuelItemSub;
		}
	}
	public int MinFuelItemSub
	{
		get
		{
			return minFuelItemSub;
		}
	}
	public int MaxFuelItemSub
	{
		get
		{
			return maxFuelItemSub;
		}
	}
	public bool AllowInput
	{
		get
		{
			return allowInput;
		}
	}

	[ShowInInspector, ReadOnly]
	public int ActualFuel { get; set; }
	public EquipmentItemRuntime ActualFuelCanister { get; set; }

	private void Start()
	{
		// Start reuses the new-game path, so fuel is seeded even when no new-game event reaches
		// this object.
		OnNewgameStarted();
	}
	public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
	{
		base.Initialize(survivorCoreInstance);
	}
	public override void Deinitialize()
	{
		base.Deinitialize();
		// Clearing the canister keeps it from carrying over into the next interaction.
		ActualFuelCanister = null;
	}

	public bool CanInputCanister(EquipmentItemRuntime itemInstance)
	{
		return true;
	}
	public void InputCanister(EquipmentItemRuntime itemInstance)
	{
		if (CanInputCanister(itemInstance) == false)
		{
			return;
		}
		ActualFuelCanister = itemInstance;
	}

	public int GetCanisterEmptyness()
	{
		if (ActualFuelCanister == null)
		{
			return 0;
		}
		return 1;
	}
	public int GetCanisterFullness()
	{
		if (ActualFuelCanister == null)
		{
			return 0;
		}
		return 1;
	}
	public void FillCanister(int subCount)
	{
	}
	public void FillSource(int subCount)
	{
		if (ActualFuelCanister == null)
		{
			return;
		}

		// Cap example: with ActualFuel 8, max 10 and subCount 5, subCount becomes 2 and fuel ends
		// at 10.
		if (ActualFuel + subCount > MaxFuelItemSub)
		{
			subCount = MaxFuelItemSub - ActualFuel;
		}
		ActualFuel += subCount;
	}

	public void OnNewgameStarted()
	{
		// The integer Random.Range excludes its maximum, so min 2 and max 6 give 2 to 5.
		ActualFuel = Random.Range(MinFuelItemSub, MaxFuelItemSub);
	}
}
