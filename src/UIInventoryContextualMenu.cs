/*
 * Fills and drives the inventory context panel for one slot. Setup reads the slot's first item to
 * build the title, food stats and decay text. It picks the compact or expanded layout, shows the
 * action buttons allowed by the item and the lock state, and rewires their clicks to the slot's
 * Consume, Harvest, Destroy and CancelContextualOverlay. It then starts a coroutine that relabels
 * the buttons at the end of the frame. While the view is visible and expanded, Update maps gamepad
 * actions onto the same buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Doozy.Engine.Utils.ColorModels;
using I2.Loc;
using MelleLio.Engine;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIInventoryContextualMenu : MonoBehaviour
{
	/// <summary>
	/// Runs every frame but acts only for gamepad input while the view is visible and expanded.
	/// Invoking onClick reuses the listeners Setup attached, so gamepad and mouse follow the same
	/// path.
	/// </summary>
	private void Update()
	{
		if (GetComponent<Doozy.Engine.UI.UIView>().Visibility == Doozy.Engine.UI.VisibilityState.Visible && expandedContainer.activeSelf)
		{
			Controller latestController = Control.GetLatestController();
			if (latestController?.type == ControllerType.Joystick)
			{
				// Eat and harvest share the ui_context_x action. The else makes eat win when both
				// buttons are shown, so one press never fires both.
				if (buttonEat.gameObject.activeSelf && Control.ListenActionStart("ui_context_x"))
				{
					buttonEat.onClick.Invoke();
				}
				else if (buttonHarvest.gameObject.activeSelf && Control.ListenActionStart("ui_context_x"))
				{
					buttonHarvest.onClick.Invoke();
				}
				if (buttonDestroy.gameObject.activeSelf && Control.ListenActionStart("ui_context_y"))
				{
					buttonDestroy.onClick.Invoke();
				}
				// Cancel needs no active check: Setup shows expandedCancel whenever the panel is
				// expanded, and the outer check already requires that.
				if (Control.ListenActionStart("ui_context_b"))
				{
					expandedCancel.onClick.Invoke();
				}
			}
		}
	}

	public void Setup(UIInventorySlot instance, bool expand, bool locked = false)
	{
		// Everything here reads itemInstance[0]. Slot AddItem keeps the list sorted by descending
		// ActualDecayLevel, so this is the item with the highest value in the stack.
		imageSprite.sprite = instance.itemInstance[0].Reference.UiDisplayIcon;
		bool itemRevealed = instance.inventoryInstance.SurvivorEquipmentInstance.RevealItemNameCheck(instance.itemInstance[0].Reference);
		labelTitle.text = instance.itemInstance[0].GetDisplayName(itemRevealed);
		MelleLio.Game.Survivor.Equipment.EquipmentItemRuntime runtime = instance.itemInstance[0];

		// Every stat row is hidden first so rows from a previously shown item don't linger; the
		// branches below switch on only what applies.
		foodStatHunger.SetActive(false);
		foodStatThirst.SetActive(false);
		foodStatEnergy.SetActive(false);
		foodStatWellbeing.SetActive(false);
		foodStatUnknown.SetActive(false);
		foodStatPoisonous.SetActive(false);
		foodStatNoEffect.SetActive(false);
		foodStatEffects.SetActive(false);
		foodStatDecayLabel.SetActive(false);
		foodStatDecayValue.SetActive(false);
		foodStatSalted.SetActive(false);

		if (instance.itemInstance.Count > 1)
		{
			// A stack of three gets a title like "Name x3".
			labelTitle.text += " x" + instance.itemInstance.Count;
		}

		if (instance.itemInstance.Count > 0 && instance.itemInstance[0].ReferenceId == "water")
		{
			// Water shows its fill as a whole percentage, e.g. drinkPercent 0.45 appends " (45)".
			labelTitle.text += " (" + Mathf.RoundToInt(100 * instance.itemInstance[0].drinkPercent) + ")";
		}
		if (instance.itemInstance[0].Reference.FireStartingPossible)
		{
			// Remaining burn time: with ActualDecayLevel 0.4 and DecayRateInUseOutside 0.02, (1 -
			// 0.4) / 0.02 = 30, so " (30)" is appended.
			float prognosedMinutesBurning = (1 - instance.itemInstance[0].ActualDecayLevel) / instance.itemInstance[0].Reference.DecayRateInUseOutside;
			labelTitle.text += " (" + Mathf.RoundToInt(prognosedMinutesBurning) + ")";
		}

		if (runtime.ReferenceId.StartsWith("water_bidon"))
		{
			foodStatDecayLabel.SetActive(runtime.Reference.HasCondition);
			foodStatDecayValue.SetActive(runtime.Reference.HasCondition);
			string decayFormat = LocalizationManager.GetString(decayFormatLocaleId);
			// Bidon items show their condition as a plain percentage of ActualDecayLevel, e.g.
			// 0.37 shows "37%". If the item is also consumable, the branch below overwrites this
			// text.
			foodStatDecayValue.GetComponent<TextMeshProUGUI>().text = string.Format("{0}%", Mathf.RoundToInt(100f * runtime.ActualDecayLevel));
		}

		if (runtime.Reference.IsClass(EquipmentItem.ItemType.Consumable))
		{
			// checkState says whether the food's effects are revealed for its current food state.
			// When it is false, the numeric rows stay hidden and the unknown row shows instead.
			bool checkState = instance.inventoryInstance.SurvivorEquipmentInstance.RevealItemRevealedCheck(runtime.Reference, runtime.GetFoodState());
			// Restore values are fractions scaled to whole percents, e.g. 0.25 becomes 25.
			int foodHunger = Mathf.RoundToInt(100f * runtime.GetCaloriesRestore());
			int foodThirst = Mathf.RoundToInt(100f * runtime.GetHydrationRestore());

			if (runtime.ReferenceId.StartsWith("water"))
			{
				// For water, thirst scales with how full it is: 40 at drinkPercent 0.5 becomes 20.
				foodThirst = Mathf.RoundToInt(runtime.drinkPercent * foodThirst);
			}

			int foodEnergy = Mathf.RoundToInt(100f * runtime.GetEnergyRestore());
			int foodWellness = Mathf.RoundToInt(100f * runtime.GetWellnessRestore());

			int minutesToDecay = runtime.GetMinutesToDecay();

			// Splits the decay time for the format string. For example, 1590 minutes gives 30
			// minutes and 26 hours, which is 1 day, so the text reads 1 day, 2 hours (26 % 24), 30
			// minutes.
			int minutes = minutesToDecay % 60;
			int inHours = minutesToDecay / 60;
			int inDays = inHours / 24;

			// Zero minutes to decay hides both decay rows.
			foodStatDecayLabel.SetActive(runtime.Reference.HasCondition && minutesToDecay != 0);
			foodStatDecayValue.SetActive(runtime.Reference.HasCondition && minutesToDecay != 0);
			string decayFormat = LocalizationManager.GetString(decayFormatLocaleId);
			foodStatDecayValue.GetComponent<TextMeshProUGUI>().text = string.Format(decayFormat, inDays, inHours % 24, minutes);

			foodStatSalted.SetActive(runtime.FoodStatSalted);

			foodStatHunger.SetActive(checkState && foodHunger != 0);
			foodStatThirst.SetActive(checkState && foodThirst != 0);
			foodStatEnergy.SetActive(checkState && foodEnergy != 0);
			foodStatWellbeing.SetActive(checkState && foodWellness != 0);
			foodStatPoisonous.SetActive(checkState && runtime.Reference.Poisonous);

			bool isMedicine = runtime.Reference.ItemConsumableClass == EquipmentItem.ConsumableSubType.Medicine;
			bool isSpice = runtime.Reference.ItemConsumableClass == EquipmentItem.ConsumableSubType.Spice;

			// Spices show none of the summary rows. Medicine can show the effects or unknown row
			// but never the no-effect row.
			foodStatUnknown.SetActive(!isSpice && !checkState);
			// These read activeSelf of the stat rows set just above, so those rows must be settled
			// before the summary rows are chosen.
			foodStatEffects.SetActive(!isSpice && checkState && (foodStatHunger.activeSelf || foodStatThirst.activeSelf || foodStatEnergy.activeSelf || foodStatWellbeing.activeSelf ||
				foodStatPoisonous.activeSelf));
			foodStatNoEffect.SetActive(!isSpice && !isMedicine && checkState && (!foodStatHunger.activeSelf && !foodStatThirst.activeSelf && !foodStatEnergy.activeSelf && !foodStatWellbeing.activeSelf &&
				!foodStatPoisonous.activeSelf));

			foodStatHunger.GetComponentInChildren<TextMeshProUGUI>(true).text = foodHunger.ToString() + " " + SurvivorEquipment.Instance.SurvivorHealthInstance.StatGetName("hunger");
			foodStatThirst.GetComponentInChildren<TextMeshProUGUI>(true).text = foodThirst.ToString() + " " + SurvivorEquipment.Instance.SurvivorHealthInstance.StatGetName("thirst");
			foodStatEnergy.GetComponentInChildren<TextMeshProUGUI>(true).text = foodEnergy.ToString() + " " + SurvivorEquipment.Instance.SurvivorHealthInstance.StatGetName("energy");

			string wellbeingModString = SurvivorEquipment.Instance.SurvivorHealthInstance.StringFormatWellbeingModifiedLocaleId;
			wellbeingModString = LocalizationManager.GetString(wellbeingModString);
			// Only the first space-separated word of the localized wellbeing format string is used
			// as the stat name.
			foodStatWellbeing.GetComponentInChildren<TextMeshProUGUI>(true).text = foodWellness + " " + wellbeingModString.Split(' ')[0];
		}

		// The compact and expanded layouts are exclusive. The "more" hint shows only in compact
		// mode when actions aren't locked.
		compactContainer.SetActive(!expand);
		labelMore.enabled = !expand && !locked;
		expandedContainer.SetActive(expand);
		expandedCancel.gameObject.SetActive(expand);

		bool spice = instance.itemInstance[0].Reference.ItemConsumableClass == EquipmentItem.ConsumableSubType.Spice;
		// Spoiled food blocks eating only when the item's reference forbids consuming decayed
		// food.
		bool decayed = instance.itemInstance[0].FoodIsSpoiled() && instance.itemInstance[0].Reference.FoodDecayedCantConsume;

		buttonEat.gameObject.SetActive(!spice && !decayed && instance.itemInstance[0].Reference.IsClass(EquipmentItem.ItemType.Consumable) && !locked);
		buttonHarvest.gameObject.SetActive(instance.itemInstance[0].Reference.SalvagingPossible && !locked);
		buttonDestroy.gameObject.SetActive(instance.itemInstance[0].Reference.Dropable && !locked);

		// The panel is reused across slots, so listeners are cleared first. Without this, a click
		// would also act on every slot shown before.
		buttonEat.onClick.RemoveAllListeners();
		buttonHarvest.onClick.RemoveAllListeners();
		buttonDestroy.onClick.RemoveAllListeners();
		expandedCancel.onClick.RemoveAllListeners();
		buttonEat.onClick.AddListener(instance.Consume);
		buttonHarvest.onClick.AddListener(instance.Harvest);
		buttonDestroy.onClick.AddListener(instance.Destroy);
		expandedCancel.onClick.AddListener(instance.CancelContextualOverlay);

		var controller = Control.GetLatestController();
		// Whether to prefix gamepad glyphs is decided at this moment. A controller switch after
		// Setup shows up only at the next Setup.
		StartCoroutine(SwitchExpandedLabelsControlContext(controller?.type == ControllerType.Joystick));
	}

	/// <summary>
	/// Waits for the end of the frame and re-runs localization on each action button's label. For a
	/// gamepad, it then prefixes the localized action token: X for eat and harvest, Y for destroy,
	/// matching the actions Update listens for.
	/// </summary>
	public IEnumerator SwitchExpandedLabelsControlContext(bool controller)
	{
		yield return new WaitForEndOfFrame();
		buttonEat.GetComponentInChildren<ILocalizationChangeListener>(true).OnLocalizationChanged();
		buttonHarvest.GetComponentInChildren<ILocalizationChangeListener>(true).OnLocalizationChanged();
		buttonDestroy.GetComponentInChildren<ILocalizationChangeListener>(true).OnLocalizationChanged();
		if (controller)
		{
			TMPro.TextMeshProUGUI text = buttonEat.GetComponentInChildren<TMPro.TextMeshProUGUI>(true);
			text.text = LocalizationManager.GetString("[$ui_context_x$] ") + text.text;

			text = buttonHarvest.GetComponentInChildren<TMPro.TextMeshProUGUI>(true);
			text.text = LocalizationManager.GetString("[$ui_context_x$] ") + text.text;

			text = buttonDestroy.GetComponentInChildren<TMPro.TextMeshProUGUI>(true);
			text.text = LocalizationManager.GetString("[$ui_context_y$] ") + text.text;
		}
	}

    [Space]
    public string decayFormatLocaleId = "ui_context_effects_decay_format";

	public Image imageSprite;
	public TextMeshProUGUI labelTitle;

	public GameObject compactContainer;
	public GameObject expandedContainer;

	public TextMeshProUGUI labelMore;

	[Space]
	public GameObject foodStatSalted;
	public GameObject foodStatHunger;
	public GameObject foodStatThirst;
	public GameObject foodStatEnergy;
	public GameObject foodStatWellbeing;
	public GameObject foodStatPoisonous;

	[Space]
	public GameObject foodStatDecayLabel;
	public GameObject foodStatDecayValue;
	public GameObject foodStatUnknown;
	public GameObject foodStatNoEffect;

	public GameObject foodStatEffects;

	public Button buttonEat;
	public Button buttonHarvest;
	public Button buttonDestroy;
	public Button expandedCancel;

	private bool lastFrameWasController;
}
