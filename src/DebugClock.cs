/*
 * Each frame rebuilds a debug label showing the environment's hour and minute, its day and its
 * evaluated temperature.
 */
using MelleLio.Engine.Environment;
using TMPro;
using UnityEngine;

public class DebugClock : MonoBehaviour {
    public TextMeshProUGUI label;

    private EnvironmentCore EnvironmentCoreInstance { get; set; }
    private EnvironmentModuleTemperature EnvironmentTempInstance { get; set; }

    private void Update() {
        label.text = string.Empty;

        // The first frame only caches the singleton and its temperature module and leaves the
        // label empty; text appears from the next frame on.
        if (EnvironmentCoreInstance == null) {
            EnvironmentCoreInstance = EnvironmentCore.Instance;
            EnvironmentTempInstance = EnvironmentCoreInstance.GetComponent<EnvironmentModuleTemperature>();
            return;
        }

        // The 00 format pads single digits, so hour 7 and minute 5 render as 07:05.
        label.text = EnvironmentCoreInstance.CurrentHour.ToString("00") + ":" + EnvironmentCoreInstance.CurrentMinute.ToString("00");
        label.text += " - Day " + EnvironmentCoreInstance.CurrentDay;

        // - Environment temperature string
        label.text += $" - {EnvironmentTempInstance.Evaluate(false, 1f).ToString("0.0")}*C";
    }
}
