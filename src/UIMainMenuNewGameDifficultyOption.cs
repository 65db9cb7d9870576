/*
 * Steps through a list of difficulty presets, each a localized label plus key/value overrides, and
 * displays the chosen preset's label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

using MelleLio.UI;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Skills;
using Doozy.Engine;

public class UIMainMenuNewGameDifficultyOption : MonoBehaviour
{
    [System.Serializable]
    public class DifficultyPropValue
    {
        public string key;
        public float value;
    }

    [System.Serializable]
    public class DifficultyOverrideCollection
    {
        public string localizationValue;
        public List<DifficultyPropValue> overrideValues;
    }

    public List<DifficultyOverrideCollection> settings;
    public int currentSetting = 0;
    public TextMeshProUGUI label;

	private void OnEnable()
	{
        // A step of 0 only redraws the label; the kept index is not reset when the object is
        // enabled.
        OnSettingChanged(0);
	}

    public void OnSettingChanged(int dir) 
    {
        currentSetting += dir;
        // The index is clamped, not wrapped, so a step of -1 from index 0 stays at 0.
        currentSetting = Mathf.Clamp(currentSetting, 0, settings.Count - 1);
        label.text = LocalizationManager.GetString(settings[currentSetting].localizationValue);
    }
}
