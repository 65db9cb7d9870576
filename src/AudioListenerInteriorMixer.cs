/*
 * Eases two audio mixer parameters between outdoor and indoor values. While inside, a volume
 * offset moves toward dbOffsetInside and a cutoff toward cutoffInside; outside, they return to 0
 * and 22000. EnterInterior and ExitInterior adjust a counter, and Update smooths both values each
 * frame and writes them through AudioManager.SetMixerValueFor under the configured ids.
 */
using UnityEngine;
using MelleLio.Audio;
using MelleLio.Game.Survivor;
using Sirenix.OdinInspector;

public class AudioListenerInteriorMixer : MonoBehaviour
{
    [ReadOnly]
    public float dbVelocity;
    
    [ReadOnly]
    public float cutoffVelocity;

    public string dbVolumeId = "";
    public float dbOffsetInside = -15f;

    public string cutoffId = "";
    public float cutoffInside = 7000f;

    [Space]
    public float mixSpeed = 10f;
    public float mixSmooth = 1f;

    [Space]
    public float cutoffSpeed = 10f;
    public float cutoffSmooth = 1f;

    private int InteriorQueue { get; set; }
    public float CurrentDbOffset { get; private set; }

    public float CurrentCutoff { get; private set; } = 22000;

    /// <summary>
    /// Counts entries rather than storing a flag, so nested interiors work: entering two and
    /// leaving one leaves 1, which is still inside. ExitInterior does not clamp at zero, so each
    /// exit must pair with an earlier EnterInterior.
    /// </summary>
    public bool IsInside => InteriorQueue > 0;

    public void EnterInterior()
    {
        InteriorQueue++;
    }

    public void ExitInterior()
    {
        InteriorQueue--;
    }

    private void Update()
    {
        float targetOffset = IsInside ? dbOffsetInside : 0f;
        // SmoothDamp uses mixSmooth as its smooth time and mixSpeed as its maximum speed.
        // dbVelocity carries the velocity from frame to frame and is shown read-only.
        CurrentDbOffset = Mathf.SmoothDamp(CurrentDbOffset, targetOffset, ref dbVelocity, mixSmooth, mixSpeed, Time.deltaTime);

        // Cutoff
        float targetCutoff = IsInside ? cutoffInside : 22000f;
        CurrentCutoff = Mathf.SmoothDamp(CurrentCutoff, targetCutoff, ref cutoffVelocity, cutoffSmooth, cutoffSpeed, Time.deltaTime);

        // Write to mixers
        AudioManager.SetMixerValueFor(dbVolumeId, CurrentDbOffset);
        AudioManager.SetMixerValueFor(cutoffId, CurrentCutoff);
    }
}
