/*
 * Each test starts a game, drives it through console commands ("look", "press", "click", "wait"),
 * then checks the game's singletons, the scene objects and the log, and ends with AssertClean.
 * Agents is the shared lookup: it turns a named AI volume into its list of runtime animals, so the
 * wildlife tests can check spawning and despawning per volume. HutLoot maps the hunter hut's
 * pickup spots to the items they hold, so loot can be compared before and after a save and load.
 * Mixer reads an exposed parameter of the audio manager's master mixer. The sound test uses it to
 * check how interiors muffle sound.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelleLio.Audio;
using MelleLio.Engine;
using MelleLio.Engine.Environment;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Hazards;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.UI.Character;
using UnityEngine;
using Xunit;

// The wildlife's jobs, driven as the player would: animals, carcasses, loot, hazards, the debug tools.
[Collection("Engine")]
public class WildlifeTests : GameTest
{
    public WildlifeTests() : base("wildlife")
    {
    }

    /// <summary>
    /// Single throws unless exactly one registered volume has this name. Only the volume's first AI
    /// agent entry (index 0) is read, and its runtime instances are returned.
    /// </summary>
    private static List<AIAgent> Agents(string volume)
    {
        return AIManager.ManagerInstance.RegisteredVolumes.Single(x => x.name == volume).VolumeAiAgents[0].RuntimeInstanceAgent;
    }

    [Fact]
    public void AnimalsSpawnNearThePlayerWanderHerdAttackDieIntoACarcassAndDespawnWhenThePlayerLeaves()
    {
        NewGame();
        // No animal is spawned before the survivor goes near a volume, so every later spawn must
        // come from approaching it.
        Assert.All(Agents("Den").Concat(Agents("Meadow")), x => Assert.False(x.IsSpawned));

        Do("look Wildlife/Den", "wait 20");
        AIAgent wolf = Agents("Den")[0];
        Assert.True(wolf.IsSpawned);
        // The wolf targets the survivor's own transform. Health below 1 (full) shows that at least
        // one of its attacks landed within the twenty seconds.
        Assert.Same(SurvivorCore.Instance.transform, wolf.EmeraldInstance.CurrentTarget);
        Assert.True(SurvivorCore.InstanceHealthModule.StatGetValue("health") < 1f);

        Do("look Wildlife/Meadow", "wait 10");
        List<AIAgent> deer = Agents("Meadow");
        Assert.All(deer, x => Assert.True(x.IsSpawned));
        // At least one deer must hold a herd role, as alpha or follower.
        Assert.Contains(deer, x => x.IsHerdAlpha || x.IsHerdFollower);
        Vector3 grazing = deer[0].transform.position;
        Do("wait 5");
        // The first deer's position differs after five more seconds, so it is wandering rather
        // than standing still.
        Assert.NotEqual(grazing, deer[0].transform.position);

        // A knife's hit, as the melee swing's hit check deals it: the deer dies, and after its dying time it lies as a carcass.
        deer[0].GetComponent<AIAgentHitbox>().DealDamage(1f, 0f, SurvivorCore.Instance.transform, deer[0].transform.position, GameData.Knife);
        // A damage of 1 is enough to kill at once, so the death needs no further hits.
        Assert.True(deer[0].EmeraldInstance.IsDead);
        // The kill counter reads exactly 1, so this single death was counted once.
        Assert.Equal(1, SessionManager.Instance.StatsGetValue(GameData.StatAnimalsKilled));
        Do("wait 4");
        // Four seconds cover the dying time: the deer's own object is then inactive, and the
        // carcass stands in for it.
        Assert.False(deer[0].gameObject.activeSelf);
        HarvestableCarcass carcass = UnityEngine.Object.FindObjectOfType<HarvestableCarcass>();
        // The carcass sits under a parent named after the deer's clone with " carcass" added.
        Assert.Equal("Deer(Clone) carcass", carcass.transform.parent.name);
        // The carcass keeps a reference to the volume its animal came from.
        Assert.Same(AIManager.ManagerInstance.RegisteredVolumes.Single(x => x.name == "Meadow"), carcass.ParentVolume);

        Do("look Island/SpawnPoints/Beach", "wait 3");
        // Three seconds after the survivor moves to the beach, every agent of both volumes is
        // despawned, the dead deer included.
        Assert.All(Agents("Den").Concat(deer), x => Assert.False(x.IsSpawned));
        // Despawned agents are also deactivated, not just flagged as not spawned.
        Assert.All(Agents("Den").Concat(deer), x => Assert.False(x.gameObject.activeSelf));
        AssertClean();
    }

    private static Dictionary<string, string> HutLoot()
    {
        // Only pickables whose direct parent is named HunterHut are mapped. ToDictionary throws if
        // two of them share a name. A spot with no runtime override maps to null, which is how a
        // taken spot reads after a load.
        return UnityEngine.Object.FindObjectsOfType<Pickable>().Where(x => x.transform.parent != null && x.transform.parent.name == "HunterHut")
            .ToDictionary(x => x.name, x => x.ItemRuntimeOverride?.ReferenceId);
    }

    [Fact]
    public void LootIsPutOutOnANewGameTakenAndNotPutOutAgainAfterALoad()
    {
        NewGame(0);
        Dictionary<string, string> loot = HutLoot();
        // The shelf rolls one of two possible items, so either is accepted.
        Assert.Contains(loot["Shelf"], new[] { "arrow_wood", "meat_deer" });
        var volume = new[] { loot["Pickable 0"], loot["Pickable 1"], loot["Pickable 2"] };
        Assert.Equal(1, volume.Count(x => x == "hide_deer"));
        // Across the three volume spots the items add up to one hide and two meats, in any order.
        // The test does not fix which spot holds which item.
        Assert.Equal(2, volume.Count(x => x == "meat_deer"));
        // The shelf shows its item in its slot.
        Assert.Equal(1, PlayerConsole.Find("HunterHut/Shelf/Preview").transform.childCount);
        // The log must show no spawn point rejected while the loot is placed.
        Assert.DoesNotContain("invalid spawn point", log.ToString());

        // Whichever spot rolled the hide is the one taken, so the test works for any roll.
        string hideSpot = loot.First(x => x.Value == "hide_deer").Key;
        Do("look HunterHut/" + hideSpot, "press interaction_use", "wait 1");
        Assert.Contains(SurvivorCore.InstanceEquipmentModule.ItemContainer, x => x.ReferenceId == "hide_deer");
        // Taken spots are dropped from the map, so the later comparison covers only the untouched
        // ones.
        loot.Remove(hideSpot);
        Do("look HunterHut/Shelf", "press interaction_use", "wait 1");
        Assert.Contains(SurvivorCore.InstanceEquipmentModule.ItemContainer, x => x.ReferenceId == loot["Shelf"]);
        loot.Remove("Shelf");

        // Sleeping on the bedroll leaves the save that is loaded from the main menu below.
        Do("look Island/Shelter/Bedroll", "press interaction_use", "wait 6");
        Do("press ui_escape", "wait 1", "click Pause/Buttons/QuitToMenu", "click Globals/Modal/Buttons/Ok", "wait 1");
        Do("click Canvas/MainMenu/Buttons/Load", "wait 1", "click Canvas/LoadGame/List/Save(Clone)", "click Canvas/LoadGame/Load", "wait 1");

        Dictionary<string, string> loaded = HutLoot();
        // Both taken spots load empty rather than rolling new items.
        Assert.Null(loaded[hideSpot]);
        Assert.Null(loaded["Shelf"]);
        loaded.Remove(hideSpot);
        loaded.Remove("Shelf");
        // The untouched spots hold exactly what they held before the save, so the loot was not put
        // out a second time.
        Assert.Equal(loot, loaded);
        Do("look HunterHut/Shelf", "wait 1");
        // Looking at the loaded shelf must not log a rejected spawn point either.
        Assert.DoesNotContain("invalid spawn point", log.ToString());
        AssertClean();
    }

    [Fact]
    public void ACarcassIsButcheredWithAKnifeInHandForMeatAndAHideNotWithBareHands()
    {
        NewGame(1);
        Do("look Wildlife/Meadow", "wait 5");
        AIAgent deer = Agents("Meadow").First(x => x.IsSpawned);
        deer.GetComponent<AIAgentHitbox>().DealDamage(1f, 0f, SurvivorCore.Instance.transform, deer.transform.position, GameData.Knife);
        Do("wait 4");
        string carcass = "Deer(Clone) carcass/Carcass(Clone)";

        // Hard's kit has no knife: bare hands are refused.
        Assert.Null(SurvivorCore.InstanceEquipmentModule.EquipmentHandheldInstance.ItemInstance);
        // Eight seconds of using the carcass with an empty hand produce no meat.
        Do("look " + carcass, "press interaction_use", "wait 8");
        Assert.DoesNotContain(SurvivorCore.InstanceEquipmentModule.ItemContainer, x => x.ReferenceId == "meat_deer");

        // The debug button puts a hunting knife straight into the hand; the next line checks it.
        Do("click DebugTools/Panel/AddKnife", "wait 1");
        Assert.Equal("knife_hunting", SurvivorCore.InstanceEquipmentModule.EquipmentHandheldInstance.ItemInstance.ReferenceId);
        Do("look " + carcass, "press interaction_use", "wait 8");
        // The meat count may be 2 or 3, so the range allows either outcome.
        Assert.InRange(SurvivorCore.InstanceEquipmentModule.ItemContainer.Count(x => x.ReferenceId == "meat_deer"), 2, 3);
        Assert.Contains(SurvivorCore.InstanceEquipmentModule.ItemContainer, x => x.ReferenceId == "hide_deer");
        // Once it has been butchered, the whole carcass object is gone.
        Assert.Null(PlayerConsole.Find("Deer(Clone) carcass"));
        AssertClean();
    }

    [Fact]
    public void TheDebugToolsActOnTheRunningGame()
    {
        NewGame(1);
        Assert.NotNull(PlayerConsole.Find("Wildlife/HelicopterWreck"));
        int minutes = EnvironmentCore.Instance.GameplayMinutes;
        Do("click DebugTools/Panel/PassTime");
        // One click adds three hours (180 minutes). The extra minute allows for a regular tick
        // landing in the same frame.
        Assert.InRange(EnvironmentCore.Instance.GameplayMinutes - minutes, 180, 181);
        // The click also plays a sound on the debug tools' own audio source.
        Assert.True(PlayerConsole.Find("DebugTools").GetComponent<AudioSource>().isPlaying);

        Do("click DebugTools/Panel/AddMeat", "click DebugTools/Panel/Maps");
        // After one click of each button the container holds two meats and two island maps.
        Assert.Equal(2, SurvivorCore.InstanceEquipmentModule.ItemContainer.Count(x => x.ReferenceId == "meat_deer"));
        Assert.Equal(2, SurvivorCore.InstanceEquipmentModule.ItemContainer.Count(x => x.ReferenceId == "map_island"));
        Assert.Equal(1f, SurvivorCore.InstanceEquipmentModule.ItemsGetScent());

        Do("click DebugTools/Panel/SkillHarvesting");
        Assert.Equal(2, SurvivorCore.InstanceSkillModule.GetLevel(GameData.SkillHarvesting));

        Do("click DebugTools/Panel/HalfHealth");
        // Health is checked to three decimals after being set to half.
        Assert.Equal(0.5f, SurvivorCore.InstanceHealthModule.StatGetValue("health"), 3);

        Do("click DebugTools/Panel/GodOn");
        // God mode pauses the health module, and turning it off resumes it.
        Assert.True(SurvivorCore.InstanceHealthModule.IsPaused);
        Do("click DebugTools/Panel/GodOff");
        Assert.False(SurvivorCore.InstanceHealthModule.IsPaused);

        Do("click DebugTools/Panel/TimeOff");
        // The minutes are read after TimeOff, so a tick in the click's own frame cannot break the
        // equality below.
        minutes = EnvironmentCore.Instance.GameplayMinutes;
        Do("wait 10");
        Assert.Equal(minutes, EnvironmentCore.Instance.GameplayMinutes);
        Do("click DebugTools/Panel/TimeOn", "wait 10");
        Assert.True(EnvironmentCore.Instance.GameplayMinutes > minutes);

        Do("click DebugTools/Panel/Blueprints");
        Assert.Equal(new[] { "blueprint_bandage", "blueprint_snare", "blueprint_torch" },
            SurvivorCore.InstanceEquipmentModule.ItemContainer.Where(x => x.ReferenceId.StartsWith("blueprint_")).Select(x => x.ReferenceId).OrderBy(x => x));
        var lighthouse = PlayerConsole.Find("Lighthouse").GetComponent<MelleLio.Game.Survivor.Mapping.SurvivorMappingLocation>();
        // The lighthouse starts hidden, and Reveal and Unreveal switch it both ways.
        Assert.Equal(MelleLio.Game.Survivor.Mapping.SurvivorMappingLocation.LocationState.Hidden, lighthouse.ActualLocationStatus);
        Do("click DebugTools/Panel/Reveal");
        Assert.Equal(MelleLio.Game.Survivor.Mapping.SurvivorMappingLocation.LocationState.Revealed, lighthouse.ActualLocationStatus);
        Do("click DebugTools/Panel/Unreveal");
        Assert.Equal(MelleLio.Game.Survivor.Mapping.SurvivorMappingLocation.LocationState.Hidden, lighthouse.ActualLocationStatus);
        Do("click DebugTools/Panel/Teleport", "wait 1");
        // The survivor is paused for about a second and is free again three seconds later. It then
        // stands exactly on the lighthouse's position.
        Assert.True(SurvivorCore.Instance.Paused);
        Do("wait 3");
        Assert.False(SurvivorCore.Instance.Paused);
        Assert.Equal(lighthouse.transform.position, SurvivorCore.Instance.transform.position);
        AssertClean();
    }

    [Fact]
    public void HerbsLieSpreadOnTheClearingAndOneHarvestedByHandStaysHarvestedAfterALoad()
    {
        NewGame(1);
        List<HarvestableSimple> herbs = PlayerConsole.Find("Herbs/Clearing").GetComponentsInChildren<HarvestableSimple>().ToList();
        // Four to eight herbs are placed, all within 7.5 m of the clearing and at ground height (y
        // = 0).
        Assert.InRange(herbs.Count, 4, 8);
        Vector3 clearing = PlayerConsole.Find("Herbs/Clearing").transform.position;
        Assert.All(herbs, x => Assert.InRange(Vector3.Distance(clearing, x.transform.position), 0f, 7.5f));
        Assert.All(herbs, x => Assert.Equal(0f, x.transform.position.y, 3));
        // The positions are kept in child order, so the comparison after the load can check order
        // as well as place.
        List<Vector3> spread = herbs.Select(x => x.transform.position).ToList();

        Do("look Herbs/Clearing/Rosehip(Clone)", "press interaction_use", "wait 4");
        Assert.Equal(2, SurvivorCore.InstanceEquipmentModule.ItemContainer.Count(x => x.ReferenceId == "rosehip"));
        // Picking a rosehip by hand adds two rosehips to the container, and the first herb can no
        // longer be used.
        Assert.False(herbs[0].GetComponent<InteractionEntity>().IsInteractable);

        Do("look Island/Shelter/Bedroll", "press interaction_use", "wait 6");
        // Continue is used here, where the loot test picks its save from the load list.
        Do("press ui_escape", "wait 1", "click Pause/Buttons/QuitToMenu", "click Globals/Modal/Buttons/Ok", "wait 1", "click Canvas/MainMenu/Buttons/Continue", "wait 2");
        // The harvested one is gone, the others stand where they stood.
        herbs = PlayerConsole.Find("Herbs/Clearing").GetComponentsInChildren<HarvestableSimple>().ToList();
        // The list after the load equals the old positions minus the first one: that herb stays
        // gone and no herb moved or respawned.
        Assert.Equal(spread.Skip(1), herbs.Select(x => x.transform.position));
        Assert.All(herbs, x => Assert.True(x.GetComponent<InteractionEntity>().IsInteractable));
        AssertClean();
    }

    [Fact]
    public void EachHazardsChanceFollowsTheClockTheWeatherAndTheSurvivor()
    {
        NewGame(1);
        HazardsSystem hazards = HazardsSystem.Instance;
        Assert.Same(GameData.WeatherSnow, EnvironmentModuleWeather.Instance.CurrentWeatherCondition);
        Do("wait 5");
        // After five seconds of snow, slipping and avalanche both sit at 0.05.
        Assert.Equal(0.05f, hazards.HazardSlipping.ActualChance);
        Assert.Equal(0.05f, hazards.HazardAvalanche.ActualChance);

        // A long walk (the den is 50 m off), then half an hour of snow, fed above half all along.
        Do("look Wildlife/Den", "wait 35");
        Assert.Same(GameData.WeatherSnow, EnvironmentModuleWeather.Instance.CurrentWeatherCondition);
        // Snow pushes slipping and avalanche to 0.4 after the walk and the half hour.
        Assert.Equal(0.4f, hazards.HazardSlipping.ActualChance);
        Assert.Equal(0.4f, hazards.HazardAvalanche.ActualChance);
        // The broken window, blizzard and unlucky hunter chances stay at 0.05 in this case.
        Assert.Equal(0.05f, hazards.HazardBrokenWindow.ActualChance);
        // Fed above half for forty minutes is not yet half of the logged day.
        Assert.Equal(0.05f, hazards.HazardMeatStealing.ActualChance);
        Assert.Equal(0.05f, hazards.HazardBlizzard.ActualChance);
        Assert.Equal(0.05f, hazards.HazardUnluckyHunter.ActualChance);
        AssertClean();
    }

    [Fact]
    public void ABaitedSnareCatchesAnAnimalOnlyWhileTheSurvivorIsAway()
    {
        NewGame(1);
        // AddMeat gives two meats, and using the snare opens its lure UI.
        Do("click DebugTools/Panel/AddMeat", "look Wildlife/Snare", "press interaction_use", "wait 1");
        Trap snare = PlayerConsole.Find("Wildlife/Snare").GetComponent<Trap>();
        // The meat dragged onto the snare's lure slot.
        Assert.True(Put("base", SurvivorCore.InstanceEquipmentModule.ItemContainer.First(x => x.ReferenceId == "meat_deer")));
        Do("press ui_escape", "wait 1");
        Assert.Equal(Trap.TrapState.Armed, snare.CurrentTrapState);
        // One meat went onto the lure, so exactly one of the two stays in the container.
        Assert.Equal(1, SurvivorCore.InstanceEquipmentModule.ItemContainer.Count(x => x.ReferenceId == "meat_deer"));

        Do("click DebugTools/Panel/PassTime");
        // Three hours pass with the survivor standing by, and the snare stays armed.
        Assert.Equal(Trap.TrapState.Armed, snare.CurrentTrapState);

        // Saved armed (the cot's sleep skipped at once, the clock stopped), the load brings the lure back for the catch.
        Do("click DebugTools/Panel/TimeOff", "look Island/Camp/Cot", "press interaction_use", "press ui_skip", "wait 2",
            "press ui_escape", "wait 1", "click Pause/Buttons/LoadLatest", "wait 1");
        // The old snare is evaluated before the assignment, so this checks that the load replaced
        // the component and then keeps the new one.
        Assert.NotSame(snare, snare = PlayerConsole.Find("Wildlife/Snare").GetComponent<Trap>());
        Assert.Equal(Trap.TrapState.Armed, snare.CurrentTrapState);

        Do("look Island/SpawnPoints/Beach", "click DebugTools/Panel/PassTime");
        // Once the survivor is at the beach, the same three hours spring the snare.
        Assert.Equal(Trap.TrapState.Triggered, snare.CurrentTrapState);
        // The catch takes 0.2 from the snare's condition, leaving 0.8.
        Assert.Equal(0.8f, snare.TrapCondition, 3);
        Assert.NotNull(snare.TrapCarcassSpawnPoint.GetComponentInChildren<HarvestableCarcass>());
        // The snare's "Open" child is turned on when it is triggered.
        Assert.True(PlayerConsole.Find("Wildlife/Snare/Open").activeSelf);
        AssertClean();
    }

    private static float Mixer(string property)
    {
        ((UnityEngine.Audio.AudioMixer)Kit.Get(AudioManager.Instance, "masterAudioMixer")).GetFloat(property, out float value);
        return value;
    }

    [Fact]
    public void TheSoundtrackFollowsPriorityAmbienceFollowsDistanceAndInteriorsMuffleThroughTheMixer()
    {
        NewGame(1);
        AudioSource music = PlayerConsole.Find("Survivor/Soundtrack").GetComponent<AudioSource>();
        AudioSource brook = PlayerConsole.Find("Sound/Brook").GetComponent<AudioSource>();
        Assert.Equal("music_island", music.clip.name);
        // The island track plays at about 0.35 volume at the start.
        Assert.InRange(music.volume, 0.34f, 0.36f);
        Assert.False(brook.isPlaying);

        // God mode keeps the wolf's attacks from ending the test, and nearing the den switches the
        // track to the danger music.
        Do("click DebugTools/Panel/GodOn", "look Wildlife/Den", "wait 3");
        Assert.Equal("music_danger", music.clip.name);
        Assert.True(music.isPlaying);

        Do("look Wildlife/Meadow", "wait 3");
        Assert.Equal("music_island", music.clip.name);
        // The meadow brings back the island track, and the brook starts playing there.
        Assert.True(brook.isPlaying);

        Do("look HunterHut/Shelf", "wait 3");
        // Inside the hut the interior channel drops to -15 dB, with its cutoff near 7000.
        Assert.Equal(-15f, Mixer("environment_interior_db"), 1);
        Assert.InRange(Mixer("environment_interior_cutoff"), 6900f, 7100f);
        Do("wait 4");
        // Four more seconds inside stop the brook.
        Assert.False(brook.isPlaying);

        Do("look Island/Shelter/Bedroll", "wait 3");
        // At the shelter's bedroll the interior level is back at 0 dB.
        Assert.Equal(0f, Mixer("environment_interior_db"), 1);

        // The creek's murmur runs along its course to the point nearest the ears.
        AudioSplineFollower creek = PlayerConsole.Find("Sound/Creek/Murmur").GetComponent<AudioSplineFollower>();
        foreach (string place in new[] { "Wildlife/Den", "Herbs/Clearing" })
        {
            Do("look " + place, "wait 8");
            Vector3 ears = SurvivorCore.Instance.CameraInstance.transform.position;
            // The nearest point is the sampled spline point closest to the camera. The follower
            // must sit within 0.5 m of it at both places.
            Vector3 nearest = creek.actualPoints.OrderBy(x => (x - ears).sqrMagnitude).First();
            Assert.InRange(Vector3.Distance(nearest, creek.transform.position), 0f, 0.5f);
        }
        AssertClean();
    }

    [Fact]
    public void ACarcassFreezesAfterTwoHoursAndIsNotRavagedWhileTheSurvivorStaysBy()
    {
        NewGame(1);
        Do("look Wildlife/Meadow", "wait 5");
        AIAgent deer = Agents("Meadow").First(x => x.IsSpawned);
        deer.GetComponent<AIAgentHitbox>().DealDamage(1f, 0f, SurvivorCore.Instance.transform, deer.transform.position, GameData.Knife);
        Do("wait 4", "look Deer(Clone) carcass/Carcass(Clone)");
        HarvestableCarcass carcass = UnityEngine.Object.FindObjectOfType<HarvestableCarcass>();
        Assert.False(carcass.CarcasIsFrozen);
        // The carcass lives in the same scene as the environment core.
        Assert.Equal(EnvironmentCore.Instance.gameObject.scene.name, carcass.gameObject.scene.name);

        // Two clicks pass six hours (2 × 180 minutes), well past the two hours needed to freeze.
        Do("click DebugTools/Panel/PassTime", "click DebugTools/Panel/PassTime");
        Assert.True(carcass.ActualHoursPassed >= 6);
        Assert.True(carcass.CarcasIsFrozen);
        // The survivor stayed by the carcass, so it is frozen but not ravaged, and its base mesh
        // still shows.
        Assert.False(carcass.CarcasIsRavaged);
        Assert.True(PlayerConsole.Find("Deer(Clone) carcass/Carcass(Clone)/Base").GetComponent<MeshRenderer>().enabled);
        AssertClean();
    }

    [Fact]
    public void BearSprayInTheHandScaresAnAttackingWolfOff()
    {
        NewGame(1);
        Do("click DebugTools/Panel/AddSpray", "wait 1");
        // The spray goes straight into the hand, so the item action below uses it.
        Assert.Equal("spray_bear", SurvivorCore.InstanceEquipmentModule.EquipmentHandheldInstance.ItemInstance.ReferenceId);
        Do("click DebugTools/Panel/GodOn", "look Wildlife/Den", "wait 10");
        AIAgent wolf = Agents("Den")[0];
        Assert.Same(SurvivorCore.Instance.transform, wolf.EmeraldInstance.CurrentTarget);
        // While the wolf attacks it has no fleeing coroutine.
        Assert.Null(wolf.FleeingCoroutine);

        Do("look Wolf(Clone)", "press interaction_item_action_1", "wait 2");
        // Spraying while looking at the wolf starts its fleeing coroutine.
        Assert.NotNull(wolf.FleeingCoroutine);
        float away = Vector3.Distance(wolf.transform.position, SurvivorCore.Instance.transform.position);
        // Two seconds later the wolf must be more than 3 m from the survivor. The failure message
        // gives the distance it reached.
        Assert.True(away > 3f, "the wolf ran " + away);
        AssertClean();
    }
}
