/*
 * Multi-choice setting row whose value is an index into the setting's valuesMultiOption list. Next
 * and previous step the index, update the label and notify the container. They also push
 * presetParentCustomOverrideValue into a linked preset row, and apply at once when applyOnChange
 * is set.
 */
using MelleLio.Engine.Localization;
using MelleLio.Engine.Settings;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

public class UISettingOption : UISetting {
	[SerializeField] [Title("Multi Option Settings")] private bool applyOnChange;
	[SerializeField] private bool hasPresetParent;
	[SerializeField] [ShowIf("hasPresetParent", true)] private int presetParentCustomOverrideValue = 4;
	[SerializeField] [ShowIf("hasPresetParent", true)] private UISettingOption presetParent;

	public override void OnSetup() {
		base.OnSetup();

		// The stored value is a float and is truncated to an index.
		int currentSetting = (int)TargetManager.CurrentSettings[TargetSetting.settingId];
		SettingOption option = TargetSetting.valuesMultiOption[currentSetting];
		LabelValue.text = LocalizationManager.GetString(option.displayStringLocaleId);
		OriginalValue = CurrentValue = currentSetting;
	}

	public void OnNextValue() {
		int originalValue = (int)CurrentValue;
		// Stops at the last option: with 3 options, index 2 stays 2.
		int setValue = originalValue < TargetSetting.valuesMultiOption.Count - 1 ? originalValue + 1 : originalValue;
		CurrentValue = setValue;
		
		SettingOption newSettingOption = TargetSetting.valuesMultiOption[setValue];
		LabelValue.text = LocalizationManager.GetString(newSettingOption.displayStringLocaleId);
		ParentSettingContainer.OnValueChanged();

		// Any manual change here switches the preset row to the configured override value, which
		// is 4 unless set otherwise.
		if(hasPresetParent) {
			presetParent.OnSetOverrideValue(presetParentCustomOverrideValue);
		}

		if(applyOnChange) {
			OnApply();
		}
	}
	
	public void OnPreviousValue() {
		int originalValue = (int)CurrentValue;
		// Stops at the first option, index 0.
		int setValue = originalValue > 0 ? originalValue - 1 : originalValue;
		CurrentValue = setValue;
		
		SettingOption newSettingOption = TargetSetting.valuesMultiOption[setValue];
		LabelValue.text = LocalizationManager.GetString(newSettingOption.displayStringLocaleId);
		ParentSettingContainer.OnValueChanged();

		if(hasPresetParent) {
			presetParent.OnSetOverrideValue(presetParentCustomOverrideValue);
		}

		if(applyOnChange) {
			OnApply();
		}
	}

	public void OnSetOverrideValue(int value, bool notify = false) {
		// An equal value returns early, so nothing is relabeled or applied.
		if(CurrentValue == value) {
			return;
		}
		
		int setValue = value;
		CurrentValue = setValue;
		
		SettingOption newSettingOption = TargetSetting.valuesMultiOption[setValue];
		LabelValue.text = LocalizationManager.GetString(newSettingOption.displayStringLocaleId);
		
		// The container is notified only on request.
		if (notify) {
			ParentSettingContainer.OnValueChanged();
		}

		if(applyOnChange) {
			OnApply();
		}
	}
}
