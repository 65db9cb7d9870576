/*
 * Formats lengths, distances, weights, volumes and temperatures as localized strings from metric
 * inputs, converting to imperial when Imperial is set. Each format is looked up by a serialized
 * locale id and filled with string.Format, so each one needs a {0} placeholder for the number.
 * Static helpers do the conversions.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using MelleLio.Engine.Localization;

public class UnitsUtils : MonoBehaviour
{
    #region Singleton

    private static UnitsUtils instance;
    public static UnitsUtils Instance
    {
        get
        {
            // Falls back to a scene search when no instance is stored yet or the stored one has
            // been destroyed; Awake overwrites it.
            if (instance == null)
                instance = GameObject.FindObjectOfType<UnitsUtils>();

            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }
    #endregion
    // ---------------

    [ShowInInspector]
    public bool Imperial
    {
        // A plain property that Unity does not serialize, so it starts false and must be set at
        // runtime.
        get; set;
    }


    // Locale id's

    [SerializeField]
    private string weightMetricFormatLocaleId;

    [SerializeField]
    private string volumeMetricFormatLocaleId;

    [SerializeField]
    private string lenghtMetricFormatLocaleId;

    [SerializeField]
    private string lenghtMetricKmFormatLocaleId;

    [SerializeField]
    private string tempMetricFormatLocaleId;

    [SerializeField]
    private string weightImperialFormatLocaleId;

    [SerializeField]
    private string volumeImperialFormatLocaleId;

    [SerializeField]
    private string lenghtImperialFormatLocaleId;

    [SerializeField]
    private string lenghtImperialMiFormatLocaleId;

    [SerializeField]
    private string tempImperialFormatLocaleId;

    // =============================

    public string WeightMetricFormatLocaleId => LocalizationManager.GetString(weightMetricFormatLocaleId);
    /// <summary>
    /// Despite their names, these return the localized format strings, looked up on every access.
    /// </summary>
    public string VolumeMetricFormatLocaleId => LocalizationManager.GetString(volumeMetricFormatLocaleId);
    public string LenghtMetricFormatLocaleId => LocalizationManager.GetString(lenghtMetricFormatLocaleId);
    public string LenghtMetricKmFormatLocaleId => LocalizationManager.GetString(lenghtMetricKmFormatLocaleId);
    public string TempMetricFormatLocaleId => LocalizationManager.GetString(tempMetricFormatLocaleId);
    public string WeightImperialFormatLocaleId => LocalizationManager.GetString(weightImperialFormatLocaleId);
    public string VolumeImperialFormatLocaleId => LocalizationManager.GetString(volumeImperialFormatLocaleId);
    public string LenghtImperialFormatLocaleId => LocalizationManager.GetString(lenghtImperialFormatLocaleId);
    public string LenghtImperialMiFormatLocaleId => LocalizationManager.GetString(lenghtImperialMiFormatLocaleId);
    public string TempImperialFormatLocaleId => LocalizationManager.GetString(tempImperialFormatLocaleId);

    public string GetLenghtFor(float value)
    {
        float newValue = Imperial ? MeterToFeet(value) : value;
        // Takes meters and shows whole units after rounding, so 10 m in imperial is 32.81 ft,
        // shown as 33.
        return string.Format(Imperial ? LenghtImperialFormatLocaleId : LenghtMetricFormatLocaleId, Mathf.RoundToInt(newValue).ToString());
    }

    public string GetLenghtKmFor(float value)
    {
        float newValue = Imperial ? MeterToFeet(value) : value;
        // Converts meters to miles through feet at 5280 feet a mile, or to kilometres; 1609 m
        // shows as 1.00 mi.
        newValue /= Imperial ? 5280 : 1000;
        return string.Format(Imperial ? LenghtImperialMiFormatLocaleId : LenghtMetricKmFormatLocaleId, newValue.ToString("0.00"));
    }

    public string GetWeightFor(float value)
    {
        float newValue = Imperial ? KiloToPound(value) : value;
        return string.Format(Imperial ? WeightImperialFormatLocaleId : WeightMetricFormatLocaleId, newValue.ToString("0.00"));
    }

    public string GetVolumeFor(float value)
    {
        float newValue = Imperial ? LitreToGallon(value) : value;
        return string.Format(Imperial ? VolumeImperialFormatLocaleId : VolumeMetricFormatLocaleId, newValue.ToString("0.00"));
    }

    public string GetTemperatureFor(float value, bool asDelta = false)
    {
        if (!asDelta)
        {
            float metricVal = Imperial ? CelsiusToFahrenheit(value) : value;
            // The third format section handles zero, including negatives that round to zero, so
            // -0.04 shows as 0.0 rather than -0.0.
            return string.Format(Imperial ? TempImperialFormatLocaleId : TempMetricFormatLocaleId, metricVal.ToString("0.0;-0.0;0.0"));
        }
        else
        {
            // As a delta, the value is scaled by 9/5 without the 32 offset, so a change of 10
            // Celsius shows as 18, while an absolute 10 Celsius shows as 50.
            float metricVal = Imperial ? (value * 9f / 5f) : value;
            return string.Format(Imperial ? TempImperialFormatLocaleId : TempMetricFormatLocaleId, metricVal.ToString("0.0;-0.0;0.0"));
        }
    }

    // =================================

    // UTILS

    public static float MeterToFeet(float value)
    {
        return value * 3.281f;
    }

    public static float LitreToGallon(float value)
    {
        return value / 3.785f;
    }

    public static float KiloToPound(float value)
    {
        return value * 2.205f;
    }

    public static float CelsiusToFahrenheit(float value)
    {
        return (value * 9f / 5f) + 32f;
    }
}
