/*
 * Detail panel for one clothing item. Setup fills the title, icon and four stat bars scaled to
 * 0..1 and shows only the actions the item allows; a coroutine then prepends gamepad button hints
 * to the action labels. Update lets gamepad context actions press those buttons while the panel is
 * visible.
 */
using System.Collections;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor.Equipment;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIInventoryClothingDetails : MonoBehaviour {
	public TextMeshProUGUI labelTitle;
	public Image iconTitle;

	[Space] 
	public UIProgressBar progressCondition;
	public UIProgressBar progressColdproof;
	public UIProgressBar progressProtection;
	public UIProgressBar progressSprint;

	[Space] 
	public Button buttonShred;
	public Button buttonDestroy;
	public Button buttonDrop;

	private void Update() {
		// Runs only when the last used controller is a joystick; drop and shred fire only while
		// their buttons are active, and Setup always shows destroy.
		if(Control.GetLatestController()?.type == ControllerType.Joystick && GetComponent<Doozy.Engine.UI.UIView>().Visibility == Doozy.Engine.UI.UIView.VisibilityState.Visible) {

			if(Control.ListenActionStart("ui_context_a") && buttonDrop.gameObject.activeSelf) {
				buttonDrop.onClick.Invoke();
			}

			if(Control.ListenActionStart("ui_context_x") && buttonShred.gameObject.activeSelf) {
				buttonShred.onClick.Invoke();
			}
			
			if(Control.ListenActionStart("ui_context_y")) {
				buttonDestroy.onClick.Invoke();
			}
		}
	}

	public void Setup(EquipmentItemRuntime itemInstance) {
		labelTitle.text = itemInstance.GetDisplayName(true);
		iconTitle.sprite = itemInstance.Reference.UiDisplayIcon;

		progressCondition.MinCap = 0;
		progressColdproof.MinCap = 0;
		progressProtection.MinCap = 0;
		progressSprint.MinCap = 0;
		
		// Bars are normalised: coldproofness 3 gives 0.5, protection 0.1 gives 0.4, and a sprint
		// bonus from -0.3 to 0.3 maps to 0..1, so 0 gives 0.5.
		progressCondition.Value = Mathf.Abs(1f - itemInstance.ActualDecayLevel);
		progressColdproof.Value = Mathf.Abs(itemInstance.Reference.ColdProofness) / 6f;
		progressProtection.Value = Mathf.Abs(itemInstance.Reference.ProtectionBonus) / 0.25f;
		progressSprint.Value = (0.3f + itemInstance.Reference.SprintBonus) / 0.6f;
		
		buttonShred.gameObject.SetActive(itemInstance.Reference.SalvagingPossible);
		buttonDestroy.gameObject.SetActive(true);
		buttonDrop.gameObject.SetActive(itemInstance.Reference.Dropable);
		
		var controller = Control.GetLatestController();
		StartCoroutine(SwitchExpandedLabelsControlContext(controller?.type == ControllerType.Joystick));
	}

	public IEnumerator SwitchExpandedLabelsControlContext(bool controller) {
		// Waits for the end of the frame, then has each label's localization listener refresh it
		// first, so the hint is prepended to freshly localized text.
		yield return new WaitForEndOfFrame();
		
		buttonDrop.GetComponentInChildren<ILocalizationChangeListener>(true).OnLocalizationChanged();
		buttonShred.GetComponentInChildren<ILocalizationChangeListener>(true).OnLocalizationChanged();
		buttonDestroy.GetComponentInChildren<ILocalizationChangeListener>(true).OnLocalizationChanged();

		// With a gamepad, each label gets its action's localized hint in front; for example, the
		// drop label starts with the ui_context_a hint.
		if(controller) {
			TextMeshProUGUI dropLabel = buttonDrop.GetComponentInChildren<TextMeshProUGUI>(true);
			dropLabel.text = LocalizationManager.GetString("[$ui_context_a$] " ) +dropLabel.text;

			TextMeshProUGUI salvageLabel = buttonShred.GetComponentInChildren<TextMeshProUGUI>(true);
			salvageLabel.text = LocalizationManager.GetString("[$ui_context_x$] " ) + salvageLabel.text;

			TextMeshProUGUI destroyLabel = buttonDestroy.GetComponentInChildren<TextMeshProUGUI>(true);
			destroyLabel.text = LocalizationManager.GetString("[$ui_context_y$] " ) + destroyLabel.text;
		}
	}
}
