using MelleLio.Game.Survivor.Health;
using Doozy.Engine.UI;
using UnityEngine;

/** this display controller uses the current sanity value given by SurvivorHealth.SanityLevel, if below 50% sanity, the "voices" mode activates, remaining visible until relieved, if below 25% the "insane" mode shows over (but since the onces have different "State" machine in Doozy deactivated only partially - any leftover changes from "voices" are being hidden. */

public class UIFirstPersonSanity : MonoBehaviour {

    public UIView baseView;

    public UIView overlayView;

    public float saneMinimum = 0.5f;

    public float midMinimum = 0.25f;

    public float insaneMinimum = 0f;

    /// <summary>
    /// Starts as SANE, which matches the view setup done in Start.
    /// </summary>
    private SANE_STATE State { get; set; } = SANE_STATE.SANE;

    private void Start() {

        overlayView.Hide(false);
        baseView.StopLoopAnimation();

    }

    public void Update() {

        var oldState = State;

        // The thresholds are exclusive. For example, sanity 0.5 already counts as VOICES, and 0.25
        // as INSANE.
        if (MelleLio.Game.Survivor.SurvivorCore.InstanceHealthModule.SanityLevel > saneMinimum) {

            State = SANE_STATE.SANE;

        } else if (MelleLio.Game.Survivor.SurvivorCore.InstanceHealthModule.SanityLevel > midMinimum) {

            State = SANE_STATE.VOICES;

        } else if (MelleLio.Game.Survivor.SurvivorCore.InstanceHealthModule.SanityLevel > insaneMinimum) {

            State = SANE_STATE.INSANE;

        }

        // The views are touched only on a state change, so animations aren't restarted every
        // frame.
        if (State != oldState) {

            switch (State) {

                case SANE_STATE.SANE:

                    overlayView.Hide(false);
                    baseView.StopLoopAnimation();
                    break;

                case SANE_STATE.VOICES:
                    overlayView.Hide(false);
                    baseView.StartLoopAnimation();
                    break;

                case SANE_STATE.INSANE:
                    overlayView.Show(false);
                    baseView.StartLoopAnimation();
                    break;

            }

        }

    }

    private enum SANE_STATE {

        SANE,
        VOICES,
        INSANE

    }

}
