/*
 * Rotates the clock hands about Z from the environment's hour and minute on each minute tick.
 */
using UnityEngine;
using MelleLio.Engine.Environment;

public class SimpleClock : MonoBehaviour, IEnvironmentTimeListener
{
    public Transform hour;
    public Transform minute;

    public float hourBaseOffset = 180f;
    public float minuteBaseOffset = 90f;

    void IEnvironmentTimeListener.OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
    {
        // The hour hand makes two turns a day: 15:30 is 930 of 1440 minutes, giving 465 degrees
        // plus hourBaseOffset. The minute hand turns 6 degrees a minute.
        float ticksHour = (enviCoreInstance.CurrentHour * 60 + enviCoreInstance.CurrentMinute) / 1440f * 720f;
        float ticksMinute = enviCoreInstance.CurrentMinute / 60f * 360f;
        hour.localRotation = Quaternion.Euler(0, 0, hourBaseOffset + ticksHour);
        minute.localRotation = Quaternion.Euler(0, 0, minuteBaseOffset + ticksMinute);
    }

    void IEnvironmentTimeListener.OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
    {
    }

    void IEnvironmentTimeListener.OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
    {
    }
}
