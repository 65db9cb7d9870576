/*
 * Drives the first-person interaction prompt. Show fills in the label, icon and command text,
 * chooses between the main panel and an expanded panel of Pick, Eat, Harvest and Destroy buttons,
 * and opens the Doozy view. At the end of that frame it refreshes the button captions and, when
 * the latest controller is a joystick, adds gamepad hints to them. Each button click goes through
 * OnTake, OnEat, OnHarvest or OnDestruction to the listener stored by RegisterCallbacks, and then
 * runs Hide. Show clears that listener, so RegisterCallbacks must be called after Show for the
 * buttons to reach anything. ShowClothSubpanel fills four stat bars that compare a ground item
 * with the equipped one, and Hide switches those bars off again.
 */
using System.Collections.Generic;
using Doozy.Engine.UI;
using MelleLio.Engine;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIFirstPersonInteraction : MonoBehaviour {

    public TextMeshProUGUI uiLabel;

    public TextMeshProUGUI uiLabelCommand;

    public TextMeshProUGUI uiLabelInfo;

    public Image uiIcon;

    public UIView uiDoozyView;

    public Button buttonExpandedPick;

    public Button buttonExpandedEat;

    public Button buttonExpandedHarvest;

    public Button buttonExpandedDestroy;

    public GameObject panelExpandCommand;

    public GameObject panelMain;

    public GameObject panelExpanded;

    public GameObject barCondition;

    public GameObject barWarmth;

    public GameObject barProtection;

    public GameObject barSprint;

    /// <summary>
    /// Progress bar components found inside the bar objects; each is looked up the first time
    /// ShowClothSubpanel runs and then reused.
    /// </summary>
    private UIProgressBar barConditionInstance;

    private UIProgressBar barWarmthInstance;

    private UIProgressBar barProtectionInstance;

    private UIProgressBar barSprintInstance;

    #region cloth

    /// <summary>
    /// shows the stat bars for a cloth item lying on the ground, with the difference against the equipped item if there is one, in the order: condition, warmth, protection, sprint
    /// </summary>
    public void ShowClothSubpanel(EquipmentItemRuntime equipped, EquipmentItemRuntime ground) {

        // Hide deactivates these four bars, so every call turns them back on before writing
        // values.
        barCondition.SetActive(true);
        barWarmth.SetActive(true);
        barProtection.SetActive(true);
        barSprint.SetActive(true);

        if (!barConditionInstance) barConditionInstance = barCondition.GetComponentInChildren<UIProgressBar>();
        if (!barWarmthInstance) barWarmthInstance = barWarmth.GetComponentInChildren<UIProgressBar>();
        if (!barProtectionInstance) barProtectionInstance = barProtection.GetComponentInChildren<UIProgressBar>();
        if (!barSprintInstance) barSprintInstance = barSprint.GetComponentInChildren<UIProgressBar>();

        // With an equipped item, each bar shows the better of the two values and MinCap sits below
        // it by the difference. The color is green when the ground item is better and red when it
        // is worse. Without an equipped item, the bar shows only the ground value in white.
        if (equipped != null) {

            // condition

            barConditionInstance.Value = (Mathf.Max(1f - equipped.ActualDecayLevel, 1f - ground.ActualDecayLevel) / 1f);

            // Example: equipped decay 0.2 and ground decay 0.5 give conditions 0.8 and 0.5, so
            // Value is 0.8 and MinCap is 0.8 - 0.3 = 0.5; the ground item is worse, so the next
            // line picks red.
            barConditionInstance.MinCap = barConditionInstance.Value - Mathf.Abs(((1f - equipped.ActualDecayLevel) - (1f - ground.ActualDecayLevel)));

            barConditionInstance.ValueTarget.color = ((1f - ground.ActualDecayLevel) > (1f - equipped.ActualDecayLevel)) ? Color.green : Color.red;

            // warmth

            barWarmthInstance.Value = (Mathf.Max(equipped.Reference.ColdProofness, ground.Reference.ColdProofness) / 6f);

            // Warmth is scaled by 6: equipped 3 and ground 4.5 give Value 0.75 and MinCap 0.75 -
            // 0.25 = 0.5, shown green because the ground item is warmer.
            barWarmthInstance.MinCap = barWarmthInstance.Value - Mathf.Abs((equipped.Reference.ColdProofness - ground.Reference.ColdProofness) / 6f);

            barWarmthInstance.ValueTarget.color = (ground.Reference.ColdProofness > equipped.Reference.ColdProofness) ? Color.green : Color.red;

            // protection

            barProtectionInstance.Value = (Mathf.Max(equipped.Reference.ProtectionBonus, ground.Reference.ProtectionBonus) / 0.25f);

            // Protection is scaled by 0.25, so a bonus of 0.1 maps to 0.4 on the bar.
            barProtectionInstance.MinCap = barProtectionInstance.Value - Mathf.Abs((equipped.Reference.ProtectionBonus - ground.Reference.ProtectionBonus) / 0.25f);

            barProtectionInstance.ValueTarget.color = (ground.Reference.ProtectionBonus > equipped.Reference.ProtectionBonus) ? Color.green : Color.red;

            // sprint

            barSprintInstance.Value = (Mathf.Max(0.3f + equipped.Reference.SprintBonus, 0.3f + ground.Reference.SprintBonus) / 0.6f);

            // Sprint values are offset by 0.3 and divided by 0.6, so a bonus of 0 sits at 0.5.
            // Bonuses of 0.1 and -0.1 give Value 0.4 / 0.6 ≈ 0.667 and MinCap 0.667 - 0.333 =
            // 0.333.
            barSprintInstance.MinCap = barSprintInstance.Value - Mathf.Abs((equipped.Reference.SprintBonus - ground.Reference.SprintBonus) / 0.6f);

            // Here the color rule is inverted and uses magnitudes: the bar turns red when the
            // ground item's sprint bonus is larger in absolute size, whatever its sign.
            barSprintInstance.ValueTarget.color = (Mathf.Abs(ground.Reference.SprintBonus) > Mathf.Abs(equipped.Reference.SprintBonus)) ? Color.red : Color.green;

        } else {

            // condition

            barConditionInstance.MinCap = 0f;

            barConditionInstance.Value = ((1f - ground.ActualDecayLevel) / 1f);

            // White marks a plain reading with no comparison; each bar's MinCap is reset to 0 in
            // this branch so no margin from an earlier comparison stays on screen.
            barConditionInstance.ValueTarget.color = Color.white;

            // warmth

            barWarmthInstance.MinCap = 0f;

            barWarmthInstance.Value = (ground.Reference.ColdProofness / 6f);

            barWarmthInstance.ValueTarget.color = Color.white;

            // protection

            barProtectionInstance.MinCap = 0f;

            barProtectionInstance.Value = (ground.Reference.ProtectionBonus / 0.25f);

            barProtectionInstance.ValueTarget.color = Color.white;

            // sprint

            barSprintInstance.MinCap = 0f;

            // Without an equipped item, sprint is shown as the absolute bonus over 0.3, which is
            // not the scale used by the comparison branch; for example, a bonus of -0.15 shows as
            // 0.5 here.
            barSprintInstance.Value = (Mathf.Abs(ground.Reference.SprintBonus) / 0.3f);

            barSprintInstance.ValueTarget.color = Color.white;

        }

    }

    #endregion

    /// <summary>
    /// Gamepad shortcuts for the expanded buttons, checked only while the view is fully visible,
    /// the latest controller is a joystick and the expanded panel is active.
    /// </summary>
    private void Update() {

        if (uiDoozyView.Visibility != VisibilityState.Visible) return;

        if (Control.GetLatestController()?.type != ControllerType.Joystick) return;

        if (!panelExpanded.activeSelf) return;

        // A shortcut fires only when its button is active, so actions hidden by Show cannot be
        // triggered from the pad.
        if (buttonExpandedPick.gameObject.activeSelf && Control.ListenActionStart("ui_context_a"))
            buttonExpandedPick.onClick.Invoke();

        // Eat and Harvest share the X action; the else makes Eat win when both are active, so one
        // press never triggers both.
        if (buttonExpandedEat.gameObject.activeSelf && Control.ListenActionStart("ui_context_x"))
            buttonExpandedEat.onClick.Invoke();

        else if (buttonExpandedHarvest.gameObject.activeSelf && Control.ListenActionStart("ui_context_x"))
            buttonExpandedHarvest.onClick.Invoke();

        if (buttonExpandedDestroy.gameObject.activeSelf && Control.ListenActionStart("ui_context_y"))
            buttonExpandedDestroy.onClick.Invoke();

    }

    /// <summary>
    /// Target of the four button handlers; while it is null a click does nothing except run Hide.
    /// </summary>
    private IFirstPersonInteractionListener CallbackListener { get; set; } = null;

    /// <summary>
    /// Passed unchanged to every listener call.
    /// </summary>
    private SurvivorCore CallbackInstance { get; set; } = null;

    #region show

    /// <summary>
    /// The item, harvestable and water blocks run in that order, and each later block overrides the
    /// button setup of the earlier ones. Water therefore wins over harvestable, and harvestable
    /// wins over an item context.
    /// </summary>
    public void Show(ExpandedMode expanded, bool allowed, Sprite icon, string label, string command, string info = "", EquipmentItem itemContext = null, bool harvestable = false, bool water = false, bool contextSpoiled = false) {

        // A prompt that is neither allowed nor harvestable can never expand. With allowed false
        // and harvestable true, the requested mode is kept but the command label is still hidden
        // below.
        if (!allowed && !harvestable) expanded = ExpandedMode.Disabled;
        // Only True and Disabled are tested, so False and HarvestableObject both show the main
        // panel together with the expand command.
        panelMain.SetActive(expanded != ExpandedMode.True);
        panelExpanded.SetActive(expanded == ExpandedMode.True);
        panelExpandCommand.SetActive(expanded != ExpandedMode.Disabled);
        uiLabelCommand.gameObject.SetActive(allowed);
        // Pick starts hidden and is turned on again only by the item-context block.
        buttonExpandedPick.gameObject.SetActive(false);

        uiIcon.enabled = icon != null;
        uiLabel.text = label;
        uiLabelCommand.text = command;
        uiLabelInfo.text = info;
        uiIcon.sprite = icon;

        // unregister listeners
        CallbackListener = null;

        // Buttons are configured only when the expanded panel is the one being shown.
        if ((itemContext != null) && (expanded == ExpandedMode.True)) {

            buttonExpandedPick.gameObject.SetActive(true);
            buttonExpandedDestroy.gameObject.SetActive(true);
            bool isSpice = itemContext.ItemConsumableClass == EquipmentItem.ConsumableSubType.Spice;
            // Eat is hidden for spices, for non-consumables, and for spoiled food whose item
            // forbids eating once decayed.
            bool spiced = contextSpoiled && itemContext.FoodDecayedCantConsume;
            buttonExpandedEat.gameObject.SetActive((!isSpice) && (!spiced) && ((itemContext.IsClass(EquipmentItem.ItemType.Consumable))));
            buttonExpandedHarvest.gameObject.SetActive(itemContext.SalvagingPossible);

            // Clearing listeners before adding them keeps repeated Show calls from stacking
            // handlers. Hide is added after the action, so the callback runs before the view
            // closes.
            buttonExpandedPick.onClick.RemoveAllListeners();
            buttonExpandedPick.onClick.AddListener(OnTake);
            buttonExpandedPick.onClick.AddListener(Hide);

            buttonExpandedEat.onClick.RemoveAllListeners();
            buttonExpandedEat.onClick.AddListener(OnEat);
            buttonExpandedEat.onClick.AddListener(Hide);

            buttonExpandedHarvest.onClick.RemoveAllListeners();
            buttonExpandedHarvest.onClick.AddListener(OnHarvest);
            buttonExpandedHarvest.onClick.AddListener(Hide);

            buttonExpandedDestroy.onClick.RemoveAllListeners();
            buttonExpandedDestroy.onClick.AddListener(OnDestruction);
            buttonExpandedDestroy.onClick.AddListener(Hide);

        }

        if (harvestable && (expanded == ExpandedMode.True)) {

            buttonExpandedPick.gameObject.SetActive(false);
            buttonExpandedEat.gameObject.SetActive(false);
            buttonExpandedDestroy.gameObject.SetActive(false);
            buttonExpandedHarvest.gameObject.SetActive(harvestable);

            buttonExpandedHarvest.onClick.RemoveAllListeners();
            buttonExpandedHarvest.onClick.AddListener(OnHarvest);
            buttonExpandedHarvest.onClick.AddListener(Hide);

        }

        if (water && (expanded == ExpandedMode.True)) {

            buttonExpandedPick.gameObject.SetActive(false);
            buttonExpandedEat.gameObject.SetActive(water);
            buttonExpandedDestroy.gameObject.SetActive(false);
            buttonExpandedHarvest.gameObject.SetActive(false);

            buttonExpandedEat.onClick.RemoveAllListeners();
            buttonExpandedEat.onClick.AddListener(OnEat);
            buttonExpandedEat.onClick.AddListener(Hide);

        }

        uiDoozyView.Show(false);

        var controller = Control.GetLatestController();

        // Captions are rebuilt in a coroutine so the work happens at the end of this frame rather
        // than inside Show.
        StartCoroutine(SwitchExpandedLabelsControlContext(controller?.type == ControllerType.Joystick));

    }

    /// <summary>
    /// Each button label is first refreshed through its localization listener, searched among
    /// inactive children too, and only then prefixed. The prefix is therefore added to the freshly
    /// localized caption; with controller false, the captions stay as plain localized text.
    /// </summary>
    public System.Collections.IEnumerator SwitchExpandedLabelsControlContext(bool controller) {

        yield return new WaitForEndOfFrame();

        buttonExpandedPick.GetComponentInChildren<ILocalizationChangeListener>(true).OnLocalizationChanged();
        buttonExpandedEat.GetComponentInChildren<ILocalizationChangeListener>(true).OnLocalizationChanged();
        buttonExpandedHarvest.GetComponentInChildren<ILocalizationChangeListener>(true).OnLocalizationChanged();
        buttonExpandedDestroy.GetComponentInChildren<ILocalizationChangeListener>(true).OnLocalizationChanged();

        if (controller) {
            TextMeshProUGUI labelOne = buttonExpandedEat.GetComponentInChildren<TextMeshProUGUI>(true);
            // Eat and Harvest both get the X hint, matching the shared ui_context_x shortcut in
            // Update; Pick gets A and Destroy gets Y.
            labelOne.text = LocalizationManager.GetString("[$ui_context_x$] ") + labelOne.text;
            TextMeshProUGUI labelTwo = buttonExpandedPick.GetComponentInChildren<TextMeshProUGUI>(true);
            labelTwo.text = LocalizationManager.GetString("[$ui_context_a$] ") + labelTwo.text;
            TextMeshProUGUI labelThree = buttonExpandedHarvest.GetComponentInChildren<TextMeshProUGUI>(true);
            labelThree.text = LocalizationManager.GetString("[$ui_context_x$] ") + labelThree.text;
            TextMeshProUGUI labelFour = buttonExpandedDestroy.GetComponentInChildren<TextMeshProUGUI>(true);
            labelFour.text = LocalizationManager.GetString("[$ui_context_y$] ") + labelFour.text;
        }

    }

    #endregion

    #region callbacks

    /// <summary>
    /// Must follow Show, which clears CallbackListener; the survivor instance stays until it is
    /// replaced here.
    /// </summary>
    public void RegisterCallbacks(IFirstPersonInteractionListener listener, SurvivorCore survivorInstance) {

        CallbackListener = listener;
        CallbackInstance = survivorInstance;

    }

    /// <summary>
    /// Returns true for any non-null item and false when there is nothing to expand.
    /// </summary>
    public bool CanExpand(EquipmentItem contextItem = null) {

        if (contextItem == null) return false;

        return true;

    }

    public void OnTake() {

        // Guards against a Show with no RegisterCallbacks afterwards; the other three handlers use
        // the same check.
        if (CallbackListener == null) return;
        CallbackListener.OnTake(CallbackInstance);

    }

    public void OnEat() {
        if (CallbackListener == null) return;
        CallbackListener.OnEat(CallbackInstance);
    }

    public void OnHarvest() {
        if (CallbackListener == null) return;
        CallbackListener.OnHarvest(CallbackInstance);
    }

    public void OnDestruction() {
        if (CallbackListener == null) return;
        CallbackListener.OnDestruction(CallbackInstance);
    }

    #endregion

    #region hide

    /// <summary>
    /// Turns off the cloth stat bars as well as the view, so the next ShowClothSubpanel has to
    /// reactivate them.
    /// </summary>
    public void Hide() {

        barCondition.SetActive(false);
        barWarmth.SetActive(false);
        barProtection.SetActive(false);
        barSprint.SetActive(false);

        uiDoozyView.Hide(false);

    }

    #endregion

    /// <summary>
    /// Show compares only against Disabled and True, so HarvestableObject behaves like False there.
    /// </summary>
    public enum ExpandedMode {

        Disabled = 0,
        False = 1,
        True = 2,
        HarvestableObject = 3

    }

}
