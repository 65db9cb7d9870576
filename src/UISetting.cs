/*
 * Base for one row of the settings menu. It finds the settings manager by targetManagerId and the
 * setting inside it by targetSettingId. OnSetup also finds the parent container and shows the
 * localized name; subclasses then load the stored value into OriginalValue and CurrentValue.
 * OnApply sends CurrentValue to the manager and makes it the new original.
 */
using MelleLio.Engine.Localization;
using MelleLio.Engine.Settings;
using MelleLio.UI.MainMenu;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISetting : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	[SerializeField] private string targetSettingId;
	[SerializeField] private string targetManagerId;
	[SerializeField] [Title("Components Settings")] private TextMeshProUGUI labelName;
	[SerializeField] private TextMeshProUGUI labelValue;
	public TextMeshProUGUI LabelName => labelName;
	public TextMeshProUGUI LabelValue => labelValue;
	public Setting TargetSetting { get; set; }
	public SettingsManager TargetManager { get; set; }
	protected float OriginalValue { get; set; }
	protected float CurrentValue { get; set; }
	public UIMainMenuSettings ParentSettingContainer { get; set; }

	private void OnEnable() {
		// The first manager with the matching id wins; if none matches, TargetManager keeps its
		// earlier value.
		foreach(var manager in SettingsManagerMaster.Instances) {
			if(manager.SettingsManagerId == targetManagerId) {
				TargetManager = manager;
				break;
			}
		}
		
		TargetSetting = TargetManager.SettingsList.settings.Find(x => x.settingId == targetSettingId);

		if(TargetSetting == null) {
			// An empty or null id is logged as NULL.
			Debug.LogError("invalid setting found at " + (string.IsNullOrEmpty(targetSettingId)? "NULL" : targetSettingId));
			return;
		}
	}

	public virtual void OnSetup() {
		// The container is looked up once and then kept.
		if(ParentSettingContainer == null) {
			ParentSettingContainer = GetComponentInParent<UIMainMenuSettings>();
		}

		foreach(var manager in SettingsManagerMaster.Instances) {
			if(manager.SettingsManagerId == targetManagerId) {
				TargetManager = manager;
				break;
			}
		}
		
		TargetSetting = TargetManager.SettingsList.settings.Find(x => x.settingId == targetSettingId);

		if(TargetSetting == null) {
			Debug.LogError("invalid setting found at " + targetSettingId);
			return;
		}

		LabelName.text = LocalizationManager.GetString(TargetSetting.uiDisplayName);
	}

	public virtual void OnApply() {
		TargetManager.OnSettingChanged(TargetSetting.settingId, CurrentValue);
		// After applying, OriginalValue equals the value the manager was given.
		OriginalValue = CurrentValue;
		LabelName.text = LocalizationManager.GetString(TargetSetting.uiDisplayName);
	}

	/// <summary>
	/// Left empty so subclasses can react to hover.
	/// </summary>
	public virtual void OnPointerEnter(PointerEventData eventData) {
	}

	public virtual void OnPointerExit(PointerEventData eventData) {
	}
}
