/*
 * Slider setting row whose range comes from the setting and whose label shows the live value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISettingSlider : UISetting
{
    public Slider slider;
    public bool isPercent = true;

    public override void OnSetup() {
		base.OnSetup();

		slider.maxValue = TargetSetting.valuesFloatMax;
		slider.minValue = TargetSetting.valuesFloatMin;
		slider.value = TargetManager.CurrentSettings[TargetSetting.settingId];
		OriginalValue = CurrentValue = slider.value;
		// Called once so the label and container reflect the loaded value.
		OnValueChanged(slider);
	}
	
	public void OnValueChanged(Slider slider) {
		CurrentValue = slider.value;
		
		if (isPercent) {
			// Percent mode truncates: 0.756 shows as 75.
			LabelValue.text = ((int)(slider.value * 100)).ToString();
		}
		else {
			LabelValue.text = slider.value.ToString("###.#");
		}
		
		ParentSettingContainer.OnValueChanged();
	}
	
}
