/*
 * Toggles three HUD pings from survivor health on each physics step. Freezing shows while the
 * freezing stat is below the upper bound of its first state, and fever shows while the fever
 * affliction is enabled. The general ping shows while any enabled affliction above the severity
 * minimum is not hidden from the UI. Each ping checks its own activeSelf, so its loop animation
 * starts only when it switches on.
 */
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using Doozy.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;
using UnityEngine.TextCore;

public class UIFirstPersonPings : MonoBehaviour {

    public GameObject afflictionPing;

    /// <summary>
    /// Strict bound: an affliction needs Severity greater than this value, so 2 lets only 3 and
    /// above trigger the ping.
    /// </summary>
    public int afflictionSeverityMin;

    [Space]
    public GameObject feverPing;

    public Affliction feverAfflictionRef;

    [Space]
    public GameObject freezingPing;

    public Stat freezingStatRef;

    private void FixedUpdate() {

        SurvivorHealth healthInstance = SurvivorCore.InstanceHealthModule;

        // The same limit is used both ways: the ping shows below RangeMax and hides at or above
        // it.
        if (!freezingPing.activeSelf && (healthInstance.StatGetValue(freezingStatRef.Id) < freezingStatRef.States[0].RangeMax)) {

            freezingPing.SetActive(true);
            freezingPing.GetComponentInChildren<UIView>().StartLoopAnimation();

        } else if (freezingPing.activeSelf && (healthInstance.StatGetValue(freezingStatRef.Id) >= freezingStatRef.States[0].RangeMax)) {

            freezingPing.SetActive(false);

        }

        if (!feverPing.activeSelf && (healthInstance.EnabledAfflictions().Find(x => x.Data == feverAfflictionRef) != null)) {

            feverPing.SetActive(true);
            feverPing.GetComponentInChildren<UIView>().StartLoopAnimation();

        } else if (feverPing.activeSelf && (healthInstance.EnabledAfflictions().Find(x => x.Data == feverAfflictionRef) == null)) {

            feverPing.SetActive(false);

        }

        if (!afflictionPing.activeSelf && (healthInstance.EnabledAfflictions().Find(x => (x.Data.Severity > afflictionSeverityMin) && (!x.Data.UiHidden)) != null)) {

            afflictionPing.SetActive(true);
            afflictionPing.GetComponentInChildren<UIView>().StartLoopAnimation();

        } else if (afflictionPing.activeSelf && (healthInstance.EnabledAfflictions().Find(x => (x.Data.Severity > afflictionSeverityMin) && (!x.Data.UiHidden)) == null)) {

            afflictionPing.SetActive(false);

        }

    }

}
