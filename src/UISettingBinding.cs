/*
 * One input binding row: it stores the button and action element map it stands for and passes
 * clicks to the parent controls panel to start remapping.
 */
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISettingBinding : MonoBehaviour {
	public TextMeshProUGUI bindingLabel;
	public TextMeshProUGUI nameLabel;
	public UIMainMenuSettingsControls.InputButton buttonDescriptor;
	public int actionElementMapId;

	private UIMainMenuSettingsControls parentSettingPanel;

	private void OnEnable() {
		parentSettingPanel = GetComponentInParent<UIMainMenuSettingsControls>();
	}

	public void UpdateBindingButton(UIMainMenuSettingsControls.InputButton buttonDescriptor, int actionElementMapId) {
		this.buttonDescriptor = buttonDescriptor;
		this.actionElementMapId = actionElementMapId;

		// Listeners are cleared first, so a reused row triggers only its latest binding.
		GetComponentInChildren<Button>().onClick.RemoveAllListeners();
		GetComponentInChildren<Button>().onClick.AddListener(StartRebinding);
	}

	public void StartRebinding() {
		parentSettingPanel.StartRemapping(buttonDescriptor, actionElementMapId);
	}
}
