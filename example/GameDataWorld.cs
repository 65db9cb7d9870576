/*
 * Builds the environment profiles: a temperature profile, a wind profile, two weather conditions,
 * a winter climate that chooses between them, and a timeline for the intro. Condition and Chance
 * are shared helpers that CreateWorldPart reuses. CreateWorldPart also reads WeatherSnow, so
 * CreateWorld has to run before it.
 */
using System.Collections.Generic;
using MelleLio.Engine.Environment;
using UnityEngine;
using UnityEngine.Timeline;

// The world's data: the island's temperature and wind, its one climate with its weather conditions, and the intro cutscene.
public static partial class GameData
{
    public static EnvironmentTempProfile Temperature { get; private set; }
    public static EnvironmentWindProfile Wind { get; private set; }
    public static EnvironmentWeatherConditionProfile WeatherClear { get; private set; }
    public static EnvironmentWeatherConditionProfile WeatherSnow { get; private set; }
    public static EnvironmentWeatherClimateProfile ClimateWinter { get; private set; }
    public static TimelineAsset IntroCutscene { get; private set; }

    private static void CreateWorld()
    {
        // tempYearMean stays at -8 across all 365 days. tempDay rises from -4 at 0 to 4 at 14 and
        // falls back to -4 at 24, so both ends of the day meet.
        Temperature = Kit.Data<EnvironmentTempProfile>("Island Temperature",
            "tempYearMean", new AnimationCurve(new Keyframe(0f, -8f), new Keyframe(365f, -8f)),
            "tempDay", new AnimationCurve(new Keyframe(0f, -4f), new Keyframe(14f, 4f), new Keyframe(24f, -4f)),
            "tempJitterMin", -1f, "tempJitterMax", 1f, "tempAltitudeInfluence", 0.2f, "tempIslandCenterInfluence", 0.2f);
        Wind = Kit.Data<EnvironmentWindProfile>("Calm Wind", "windSpeed", 10f, "windShelterRange", 10f);
        // The arguments are temperature offset, snow gathering speed and wetness per minute. Clear
        // is 2 warmer with no snow; snow is 4 colder and gathers snow at 0.01.
        WeatherClear = Condition("weather_clear", 2f, 0f, 0f);
        WeatherSnow = Condition("weather_snow", -4f, 0.01f, 0.001f);
        // The two chance ranges, 0 to 0.6 and 0.6 to 1, meet at 0.6 and together cover 0 to 1
        // without a gap.
        ClimateWinter = Kit.Data<EnvironmentWeatherClimateProfile>("climate_winter", "weatherClimateName", "climate_winter",
            "difficultyPropClimateChance", PropClimateChance, "weatherConditionProfiles", new List<EnviWeatherConditionDescriptor>
            {
                Chance(WeatherClear, 0f, 0.6f), Chance(WeatherSnow, 0.6f, 1f),
            });
        IntroCutscene = Kit.Data<TimelineAsset>("Intro Cutscene", "duration", 2.0);
    }

    /// <summary>
    /// Each condition also gets its own EnviroWeatherPreset, created on every call and given the
    /// same name.
    /// </summary>
    private static EnvironmentWeatherConditionProfile Condition(string name, float temperature, float snow, float wetness)
    {
        return Kit.Data<EnvironmentWeatherConditionProfile>(name, "weatherConditionName", name, "temperatureOffset", temperature,
            "snowGatheringSpeed", snow, "snowWetnessPerMinute", wetness, "enviroWeatherPreset", Kit.Data<EnviroWeatherPreset>(name, "Name", name));
    }

    private static EnviWeatherConditionDescriptor Chance(EnvironmentWeatherConditionProfile profile, float from, float to)
    {
        return Kit.Set(new EnviWeatherConditionDescriptor(), "chance", new Vector2(from, to), "profile", profile,
            "difficultyPropConditionChance", PropConditionChance);
    }
}
