/*
 * Every frame, OnRefresh maps the matched runtime stat onto the progress bar and shows or hides a
 * blinker view around a threshold. Start must find a runtime stat whose Data equals targetStat,
 * because OnRefresh reads it without a null check.
 */
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using Doozy.Engine.UI;
using UnityEngine;

/// <summary>
/// this component syncronizes Doozys progressbar to any bound stat of the survivor
/// </summary>
public class UIFirstPersonStat : MonoBehaviour {

    public Stat targetStat;

    public UIProgressBar progressBar;

    [Space]
    public UIView blinkerView;

    public float blinkerTreshold = 0.5f;

    private StatRuntime TargetStatInstance { get; set; } = null;

    private SurvivorHealth survivorHealthInstance = null;

    // ---------------------------------

    public void OnRefresh() {

        // Normalizes against the default caps: with min 0, max 200 and current 50, the bar value
        // is 0.25. The current caps below are passed on as they are, the upper one inverted.
        progressBar.Value = (TargetStatInstance.CurrentValue - TargetStatInstance.Data.DefaultMinCapValue) / (TargetStatInstance.Data.DefaultMaxCapValue - TargetStatInstance.Data.DefaultMinCapValue);
        progressBar.MinCap = TargetStatInstance.CurrentMinCapValue;
        progressBar.MaxCap = 1f - TargetStatInstance.CurrentMaxCapValue;

        if (blinkerView) {

            // The view name is reassigned on every refresh from the stat asset's name.
            blinkerView.ViewName = "blinker_" + targetStat.name;

            // Only the settled Visible and NotVisible states are tested, so nothing is called
            // while the blinker is mid-transition; it shows below the threshold and hides at or
            // above it.
            if ((blinkerView.Visibility == VisibilityState.NotVisible) && (progressBar.Value < blinkerTreshold)) {

                blinkerView.Show(true);

            } else if ((blinkerView.Visibility == VisibilityState.Visible) && (progressBar.Value >= blinkerTreshold)) {

                blinkerView.Hide(true);

            }

        }

    }

    public void Start() {

        // fetch target stat referemce
        survivorHealthInstance = SurvivorCore.InstanceHealthModule;
        TargetStatInstance = (survivorHealthInstance.RuntimeStats.Find(x => (x.Data == targetStat)));

    }

    // ---------------------------------

    private void Update() {

        OnRefresh();

    }

}
