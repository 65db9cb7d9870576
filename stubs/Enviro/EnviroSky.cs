// Stand-in for Enviro's sky: stores the time, place, weather, aurora and cloud settings the game sets and gives them back; draws nothing.
using UnityEngine;

public class EnviroSky : MonoBehaviour
{
    private static EnviroSky current;

    public EnviroTime GameTime = new EnviroTime();
    public EnviroAuroraSettings auroraSettings = new EnviroAuroraSettings();
    public EnviroCloudSettings cloudsSettings = new EnviroCloudSettings();
    public float auroraIntensity;

    public static EnviroSky instance
    {
        get
        {
            if (current == null)
            {
                current = FindObjectOfType<EnviroSky>();
            }
            return current;
        }
    }

    // Stand-in hooks: the weather and cloud quality last applied.
    public EnviroWeatherPreset CurrentWeather { get; private set; }
    public EnviroVolumeCloudsQuality CloudsQuality { get; private set; }

    public void SetTime(int year, int dayOfYear, int hour, int minute, int second)
    {
        GameTime.Years = year;
        GameTime.Days = dayOfYear;
        GameTime.Hours = hour;
        GameTime.Minutes = minute;
        GameTime.Seconds = second;
    }

    /// <summary>
    /// Applies the first preset of that name found in any zone at once, where Enviro blends into
    /// it; a name found in no zone changes nothing.
    /// </summary>
    public void ChangeWeather(string weatherName)
    {
        foreach (EnviroZone zone in FindObjectsOfType<EnviroZone>())
        {
            EnviroWeatherPreset preset = zone.zoneWeatherPresets.Find(x => x != null && x.Name == weatherName);
            if (preset != null)
            {
                CurrentWeather = preset;
                return;
            }
        }
    }

    public void InstantWeatherChange(EnviroWeatherPreset preset)
    {
        CurrentWeather = preset;
    }

    public void ApplyVolumeCloudsQualityPreset(EnviroVolumeCloudsQuality preset)
    {
        CloudsQuality = preset;
    }
}
