/*
 * Toggle setting row that stores on as 1 and off as 0; only a stored 1 counts as on.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISettingToggle : UISetting {
	public Toggle toggleValue;

	public override void OnSetup() {
		base.OnSetup();

		toggleValue.isOn = TargetManager.CurrentSettings[TargetSetting.settingId] == 1;
		OriginalValue = CurrentValue = toggleValue.isOn ? 1 : 0;
		OnValueChanged(toggleValue);
	}

	public void OnValueChanged(Toggle toggle) {
		CurrentValue = toggle.isOn ? 1 : 0;
		ParentSettingContainer.OnValueChanged();
	}
}
