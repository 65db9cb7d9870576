using System.Collections.Generic;
using MelleLio.Engine;
using MelleLio.Engine.Environment;
using MelleLio.Game.Survivor.Health;
using UnityEngine;

// The world part's data: a stormy climate beside the winter one (a blizzard with its own wind and a cooldown), the moods the
// snow and the aurora bring, the storm's chance by difficulty, the shelter's heated volume, and the session stats' rested toggle.
public static partial class GameData
{
    public const string StatRested = "challenge_rested";
    public const string PropStormChance = "weather_storm_chance";
    public const string AchievementFirstDay = "ach_first_day";

    public static EnvironmentWindProfile StormWind { get; private set; }
    public static EnvironmentWeatherConditionProfile WeatherBlizzard { get; private set; }
    public static EnvironmentWeatherConditionProfile WeatherFog { get; private set; }
    public static EnvironmentWeatherClimateProfile ClimateStorm { get; private set; }
    public static EnvironmentTempVolumeProfile HutVolume { get; private set; }
    public static WellbeingAction SnowMood { get; private set; }
    public static WellbeingAction AuroraMood { get; private set; }

    static partial void CreateWorldPart()
    {
        SnowMood = Kit.Data<WellbeingAction>("wellbeing_snow", "id", "wellbeing_snow", "nameLocaleStringId", "wellbeing_snow", "value", -0.05f);
        AuroraMood = Kit.Data<WellbeingAction>("wellbeing_aurora", "id", "wellbeing_aurora", "nameLocaleStringId", "wellbeing_aurora", "value", 0.1f);
        Kit.Set(WeatherSnow, "onConditionWellbeingEffect", SnowMood);

        StormWind = Kit.Data<EnvironmentWindProfile>("Storm Wind", "windSpeed", 60f, "windShelterRange", 10f,
            "windOverrideDirection", true, "windDirection", 270f, "windDirectionJitter", Vector2.zero);
        WeatherBlizzard = Condition("weather_blizzard", -8f, 0.03f, 0.003f);
        Kit.Set(WeatherBlizzard, "useCooldown", true, "cooldownDuration", 3, "windProfile", StormWind);
        WeatherFog = Condition("weather_fog", 0f, 0f, 0.001f);
        // The storm climate: fog from 0.7 up, a blizzard below; it lasts at least three hours once it comes, and never on easy.
        ClimateStorm = Kit.Data<EnvironmentWeatherClimateProfile>("climate_storm", "weatherClimateName", "climate_storm", "weatherClimateChance", 0.5f,
            "durationOverride", true, "durationMinimum", 3, "difficultyPropClimateChance", PropStormChance,
            "weatherConditionProfiles", new List<EnviWeatherConditionDescriptor>
            {
                Chance(WeatherFog, 0.7f, 1f), Chance(WeatherBlizzard, 0f, 0.7f),
            });
        float[] storms = { 0f, 1f, 1f };
        for (int i = 0; i < storms.Length; i++)
        {
            Difficulties.DifficultyProfiles[i].DifficultyProps.Add(Prop(PropStormChance, false, storms[i]));
        }
        Difficulties.DifficultyProps.Add(Prop(PropStormChance, false, 1f));

        HutVolume = Kit.Data<EnvironmentTempVolumeProfile>("Shelter Volume", "windChillWeight", 0.2f, "baselineOffset", 10f, "globalTempMinMultiplier", 1.5f);

        // Sleeping ticks the "rested" challenge (a toggle).
        SessionTrackerProp slept = SessionStats.TrackedStatsList.Find(x => x.StatId == StatHoursSlept);
        Kit.Set(slept, "targetStat", StatRested);
        SessionStats.TrackedStatsList.Add(Kit.Set(new SessionTrackerProp(StatRested), "statType", SessionTrackerProp.PlaythroughStatType.toggle, "targetStat", ""));

        AddStringTable("world", new string[,]
        {
            { "wellbeing_snow", "Snowfall", "Schneefall" },
            { "wellbeing_aurora", "Northern lights", "Nordlicht" },
            { "ui_hud_wellbeing", "wellbeing", "Wohlbefinden" },
        });
    }
}
