using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Doozy.Engine.UI;
using MelleLio.Engine;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Health;
using Newtonsoft.Json;
using Rewired;
using UnityEngine;
using Xunit;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

// The survivor's health, driven as the player would: stats over time and in the island's volumes, afflictions caught in the cold
// and treated at the hot spring, fainting, death and the death menu, and the health a save brings back.
[Collection("Engine")]
public class HealthTests : GameTest
{
    public HealthTests() : base("health")
    {
    }

    private static SurvivorHealth Health => SurvivorCore.InstanceHealthModule;

    private static float Stat(string id) => Health.StatGetValue(id);

    private static AfflictionRuntime Active(string id) => Health.EnabledAfflictions().SingleOrDefault(x => x.Data.Id == id);

    private string SaveFolder => Path.Combine(dataRoot, GameStart.ProductName, "Saves");

    [Fact]
    public void StatsDrainWithTimeAndTheVentsFumesTireTheSurvivorWhoseTiredStateCapsStaminaOnTheHud()
    {
        NewGame(1);
        float hunger = Stat("hunger");
        Do("wait 60");
        // An hour: hunger's own loss (0.05 an hour) times hard's hunger multiplier (1.25).
        Assert.Equal(hunger - 0.05f * 1.25f, Stat("hunger"), 2);
        Assert.Equal("energy_rested", Health.RuntimeStats.Single(x => x.Data.Id == "energy").CurrentState.Data.Id);

        // Twelve at the vent drains energy from full to zero.
        Do("look Island/Vent", "wait 12");
        StatRuntime energy = Health.RuntimeStats.Single(x => x.Data.Id == "energy");
        Assert.Equal(0f, energy.CurrentValue);
        Assert.Equal("energy_tired", energy.CurrentState.Data.Id);
        // The tired state caps stamina at half, pulls stamina down to that cap and halves hunger's
        // loss.
        Assert.Equal(0.5f, Health.StatGetMaxCapValue("stamina"), 3);
        Assert.Equal(0.5f, Stat("stamina"), 3);
        Assert.Equal(0.5f, Health.StatGetLossMultiplierValue("hunger"), 3);
        UIProgressBar bar = PlayerConsole.Find("HUD/Stats/stamina").GetComponent<UIProgressBar>();
        Assert.Equal(0.5f, bar.Value, 3);
        Assert.Equal(0.5f, bar.MaxCap, 3);
        AssertClean();
    }

    [Fact]
    public void TheColdBringsAHypothermiaRiskThatGrowsIntoHypothermiaShownOnTheHudAndTheHotSpringCuresIt()
    {
        NewGame(1);
        Do("wait 90");
        Assert.Null(Active("risk_hypothermia"));
        // Polls for up to fifteen more, so the test does not hang on the exact minute the risk
        // starts.
        for (int i = 0; i < 15 && Active("risk_hypothermia") == null; i++)
        {
            Do("wait 1");
        }
        // Warmth fell under 0.9: the chilly state's action brought the risk on.
        Assert.Equal("warmth_chilly", Health.RuntimeStats.Single(x => x.Data.Id == "warmth").CurrentState.Data.Id);
        AfflictionRuntime risk = Active("risk_hypothermia");
        Assert.NotNull(risk);
        // A freshly caught risk starts a tenth of the way to the affliction.
        Assert.InRange(risk.RiskProgress, 0.1f, 0.12f);
        Assert.Contains("HUD/BigNotice/Label: Hypothermia risk", Screen);
        Assert.Contains("HUD/BigNotice/Category: Contracted", Screen);

        // The afflictions list, while its key is held.
        StandInDevice.Hold("ui_affhud");
        Do("wait 0.2");
        Assert.Contains("HUD/Afflictions/Affliction(Clone)/Name: Hypothermia risk", Screen);
        StandInDevice.Release("ui_affhud");
        Do("wait 1");
        Assert.DoesNotContain("HUD/Afflictions/Affliction(Clone)/Name: Hypothermia risk", Screen);

        Do("wait 150");
        Assert.Null(Active("risk_hypothermia"));
        Assert.NotNull(Active("hypothermia"));
        // Hypothermia drains health at 0.3 an hour.
        Assert.Equal(-0.3f, Health.StatGetGainValue("health"), 3);

        // A meal of beans from the backpack treats half of it, the hot spring's warmth the rest.
        Do("press ui_inventory", "click Character/Inventory/Categories/Food", "wait 1", "click Character/Inventory/Backpack/Food/Slot_0_0 right",
            "click Character/Inventory/Context/Expanded/Consume", "press ui_inventory", "wait 1");
        Assert.Equal(0.5f, Active("hypothermia").TreatmentProgress, 3);
        Assert.Contains("hypothermia_food", Health.ContactedAfflictionsTreatmets);
        Do("look Island/HotSpring", "wait 5");
        Assert.Null(Active("hypothermia"));
        Assert.Contains("HUD/BigNotice/Label: Hypothermia", Screen);
        Assert.Contains("HUD/BigNotice/Category: Cured", Screen);
        // Curing counts once in the session's stats.
        Assert.Equal(1, SessionManager.Instance.StatsGetValue(GameData.StatAfflictionsCured));
        Assert.Contains(GameData.HypothermiaTreatment, Health.ContactedAfflictionsTreatmets);
        AssertClean();
    }

    [Fact]
    public void ExhaustedForAnHourAndAHalfTheSurvivorFaintsAnHourPassesAndEnergyIsSetBack()
    {
        NewGame(0);
        Do("look Island/Vent", "wait 12", "look Island/Shelter/Bedroll");
        Assert.Equal(0f, Stat("energy"));
        Do("wait 80");
        // Eighty at zero energy is short of the hour and a half that makes the survivor faint.
        Assert.False(Health.IsFainted);
        int before = EnvironmentCore.Instance.GameplayMinutes;
        for (int i = 0; i < 15 && !Health.IsFainted; i++)
        {
            Do("wait 1");
        }
        Assert.True(Health.IsFainted);
        Assert.Contains("HUD/Fainted/Title: Fainted", Screen);
        Do("wait 4");
        Assert.False(Health.IsFainted);
        Assert.DoesNotContain("HUD/Fainted/Title: Fainted", Screen);
        // The faint passes 55 to 65 minutes; the waits before and after it add up to 20 more.
        Assert.InRange(EnvironmentCore.Instance.GameplayMinutes - before, 55, 85);
        // The faint's fast time is undone.
        Assert.Equal(1f, Time.timeScale);
        Assert.InRange(Stat("energy"), 0.3f, 0.35f);
        AssertClean();
    }

    // Outside in the snow on hard: the felt temperature is the air's plus the clothing's cold-proofness; below zero warmth falls
    // by its loss times hard's multiplier. The shelter counts as inside: warmth holds there.
    [Fact]
    public void WarmthFollowsTheFeltTemperatureTheSnowWetsTheJacketAndInsideTheShelterWarmthHolds()
    {
        NewGame(1);
        var jacket = SurvivorCore.InstanceEquipmentModule.GetItemInEquipmentSlot("slot_torso");
        float warmth = Stat("warmth");
        Do("wait 30");
        // Half an hour: 0.05 × 1.25 / 2 ≈ 0.031 of warmth.
        Assert.Equal(warmth - 0.05f * 1.25f / 2f, Stat("warmth"), 3);
        // Half an hour of snow wets the jacket a little; under a fifth wet it keeps all its cold-proofness.
        Assert.InRange(jacket.ActualWetness, 0.02f, 0.2f);
        float proofness = SurvivorCore.InstanceEquipmentModule.ClothingGetColdProofness();
        Assert.Equal(GameData.Jacket.ColdProofness, proofness);
        float air = EnvironmentModuleTemperature.Instance.Evaluate(SurvivorCore.Instance.transform.position + Vector3.up);
        Assert.Equal(air + proofness, Health.GetFeelsLikeTemperature(), 3);
        Assert.True(Health.FeelsLikeTemperature < 0f);

        Do("look Island/Shelter/Bedroll");
        // The bedroll stands inside one shelter volume.
        Assert.Equal(1, Health.IsInsideVolumes);
        warmth = Stat("warmth");
        float wetness = jacket.ActualWetness;
        Do("wait 40");
        Assert.Equal(warmth, Stat("warmth"), 4);
        // Inside, the jacket dries.
        Assert.True(jacket.ActualWetness < wetness);
        AssertClean();
    }

    [Fact]
    public void DyingInTheEmbersHidesTheHudAndTheDeathMenuLoadsTheCheckpoint()
    {
        NewGame(0);
        Do("wait 10", "look Island/Shelter/Bedroll", "press interaction_use", "wait 6");
        // Six hours asleep gives the one checkpoint save.
        Assert.Single(Directory.GetFiles(SaveFolder, "*.sav"));
        SurvivorCore player = SurvivorCore.Instance;

        Do("look Island/Embers", "wait 12");
        Assert.True(Stat("health") <= 0f);
        Assert.True(player.Paused);
        // On death the HUD's canvas is switched off.
        Assert.False(PlayerConsole.Find("HUD", false).GetComponent<Canvas>().enabled);
        // The death's effect plays.
        Assert.DoesNotContain("Trying to play non existent survivor effect", log.ToString());
        Assert.True(player.GetComponent<MelleLio.Game.Survivor.Effects.SurvivorEffects>().EffectDescriptors.Find(x => x.Id == "eff_post_death").TimeSinceLastPlay > 0f);
        Do("wait 4");
        Assert.Contains("Death/Title: You did not survive", Screen);
        Assert.Contains("Death/Buttons/Checkpoint [button]", Screen);
        // Without permadeath, dying keeps the checkpoint.
        Assert.Single(Directory.GetFiles(SaveFolder, "*.sav"));

        Do("click Death/Buttons/Checkpoint", "wait 1");
        Assert.NotSame(player, SurvivorCore.Instance);
        // The checkpoint brings back the health at the time of the save.
        Assert.True(Stat("health") > 0.5f);
        Assert.DoesNotContain("Death/Title: You did not survive", Screen);
        AssertClean();
    }

    [Fact]
    public void WithPermadeathDeathDeletesTheSessionsSavesAndTheDeathMenuOffersNoLoad()
    {
        // Hard plays with permadeath, where death removes every save of the session.
        NewGame(1);
        Do("wait 10", "look Island/Shelter/Bedroll", "press interaction_use", "wait 6");
        Assert.Single(Directory.GetFiles(SaveFolder, "*.sav"));

        // Four more than on easy, so that the death menu is up.
        Do("look Island/Embers", "wait 16");
        Assert.Empty(Directory.GetFiles(SaveFolder, "*.sav"));
        Assert.Contains("Death/Buttons/Load [button, disabled]", Screen);
        Assert.Contains("Death/Buttons/Checkpoint [button, disabled]", Screen);
        Do("click Death/Buttons/Quit", "wait 1");
        Assert.False(UnitySceneManager.GetSceneByName(GameStart.GameplayScene).isLoaded);
        AssertClean();
    }

    [Fact]
    public void ASaveKeepsTheStatsAfflictionsAndWellbeingWhichTheLoadBringsBack()
    {
        NewGame(1);
        Do("wait 100", "look Island/Shelter/Bedroll", "press interaction_use", "wait 6");
        string path = Assert.Single(Directory.GetFiles(SaveFolder, "*.sav"));
        SaveContainer save = JsonConvert.DeserializeObject<List<SaveContainer>>(File.ReadAllText(path)).Single(x => x.Id == "survivorHealth");
        List<AfflictionRuntime.Saveable> saved = save.GetEntry<List<AfflictionRuntime.Saveable>>("afflictions");
        Assert.NotEmpty(saved);

        Do("press ui_escape", "wait 1", "click Pause/Buttons/LoadLatest");
        // Re-enabling each saved affliction runs one minute of the stats: within a few thousandths of the save.
        foreach (string id in new[] { "health", "energy", "warmth", "hunger", "thirst", "stamina" })
        {
            // A band of plus or minus 0.005 around each saved stat.
            Assert.InRange(Stat(id) - save.GetEntry<float>(id), -0.005f, 0.005f);
        }
        Assert.Equal(saved.Select(x => x.id).OrderBy(x => x), Health.EnabledAfflictions().Select(x => x.Data.Id).OrderBy(x => x));
        foreach (AfflictionRuntime.Saveable entry in saved)
        {
            Assert.Equal(entry.treatmentProgress, Active(entry.id).TreatmentProgress, 3);
            // Risk holds only two places, since the minute the load runs moves it.
            Assert.Equal(entry.riskProgress, Active(entry.id).RiskProgress, 2);
        }
        // The contacted afflictions come back in their saved order.
        Assert.Equal(save.GetEntry<List<string>>("contacted"), Health.ContactedAfflictions.Select(x => x.Id).ToList());
        Assert.Equal(save.GetEntry<float>("wellbeingLevel"), Health.SanityLevel, 2);
        AssertClean();
    }

    // Once warmth is under 0.9 the cold's effect, tied to that range, has the survivor say its line, shown as a subtitle.
    [Fact]
    public void InTheColdTheSurvivorSaysItsLineWithASubtitle()
    {
        NewGame(1);
        Do("wait 60");
        Assert.DoesNotContain("HUD/Subtitle: I can't feel my fingers.", Screen);
        Do("wait 40");
        // Polls for up to thirty more, since the exact minute warmth crosses 0.9 can vary.
        for (int i = 0; i < 30 && !Screen.Contains("HUD/Subtitle: I can't feel my fingers."); i++)
        {
            Do("wait 1");
        }
        Assert.True(Stat("warmth") < 0.9f);
        Assert.Contains("HUD/Subtitle: I can't feel my fingers.", Screen);
        Do("wait 5");
        // The subtitle shows for under five.
        Assert.DoesNotContain("HUD/Subtitle: I can't feel my fingers.", Screen);
        AssertClean();
    }

    // Playing with the wind chime lifts wellbeing by its value, noticed on the HUD, and wellbeing then comes back by the hour.
    [Fact]
    public void TheToyLiftsWellbeingWithANoticeAndWellbeingRegeneratesHourly()
    {
        NewGame(0);
        float sanity = Health.SanityLevel;
        Do("look Island/Camp/WindChime", "press interaction_use", "wait 1");
        Assert.Equal(sanity + GameData.ToyJoy.Value, Health.SanityLevel, 2);
        Assert.Contains(Screen, x => x.StartsWith("HUD/NoticeArea/") && x.EndsWith("Label: 5 wellbeing"));
        // The weather held, so that no change of it moves wellbeing in the hour.
        Do("click DebugTools/Panel/WeatherOff");
        sanity = Health.SanityLevel;
        Do("wait 60");
        // Wellbeing comes back 0.01 an hour.
        Assert.Equal(sanity + 0.01f, Health.SanityLevel, 3);
        // At this wellbeing no voices are heard.
        Assert.Null(PlayerConsole.Find("HUD/Sanity/Voices"));
        AssertClean();
    }
}
