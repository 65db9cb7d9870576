/*
 * Trigger volume that tracks one survivor inside it. When health actions are enabled, it applies
 * onHourAction to that survivor after every 31 environment minutes spent inside. Entering and
 * leaving adjust the survivor health's IsInsideVolumes count, and minute ticks from
 * EnvironmentCore drive the timer while the volume is enabled.
 */
using System;
using UnityEngine;
using MelleLio.Engine.Environment;
using MelleLio.Game.Survivor.Health;
using Health = MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor;
using Sirenix.OdinInspector;

[RequireComponent(typeof(Collider))]
public class InteriorVolume : MonoBehaviour, IEnvironmentTimeListener
{
    [SerializeField]
    private bool useHealthActions;

    [SerializeField]
    [ShowIf("useHealthActions", true)]
    [Indent]
    private Health.Action onHourAction;
    public Health.Action OnHourAction => onHourAction;

    private SurvivorCore CurrentSurvivorInstance { get; set; }
    private SurvivorHealth CurrentSurvivorHealthInstance { get; set; }
    private int CurrentTimeInside { get; set; } = 0;

    private void OnEnable()
    {
        // EnvironmentCore.Instance must exist when this enables; OnDisable checks for it first.
        EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
    }

    private void OnDisable()
    {
        if(EnvironmentCore.Instance)
            EnvironmentCore.Instance.DeregisterTimeListener(this);
    }

    internal void OnTriggerEnter(Collider other)
    {
        SurvivorCore sc = other.gameObject.GetComponent<SurvivorCore>();
        if (sc != null)
        {
            // A later entering survivor replaces the stored one, and the minute counter restarts
            // from 0 on each entry.
            CurrentSurvivorInstance = sc;
            CurrentSurvivorHealthInstance = sc.GetComponent<SurvivorHealth>();
            CurrentSurvivorHealthInstance.IsInsideVolumes += 1;
            CurrentTimeInside = 0;
        }
    }

    internal void OnTriggerExit(Collider other)
    {
        // Only the stored survivor leaving undoes the increment and clears both references, which
        // stops the minute timer.
        if(other.gameObject.GetComponent<SurvivorCore>() == CurrentSurvivorInstance && CurrentSurvivorInstance != null)
        {
            CurrentSurvivorHealthInstance.IsInsideVolumes -= 1;
            CurrentSurvivorInstance = null;
            CurrentSurvivorHealthInstance = null;
        }
    }

    void IEnvironmentTimeListener.OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
    {
    }

    void IEnvironmentTimeListener.OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
    {
    }

    void IEnvironmentTimeListener.OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
    {
        if (CurrentSurvivorHealthInstance == null || OnHourAction == null || !useHealthActions)
            return;

        CurrentTimeInside++;
        if(CurrentTimeInside > 30)
        {
            CurrentSurvivorHealthInstance.TriggerHealthAction(OnHourAction);
            CurrentTimeInside = 0;
        }
    }
}
