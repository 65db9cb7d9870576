/*
 * Every test starts in the new game the constructor sets up, acts only through the console lines
 * passed to Do, and checks the rendered text in Screen and the game's static singletons,
 * SurvivorCore's modules and QuestManager among them. StartCampAndTakeSupplies is the usual first
 * step, and SalvageTheRope, which needs a carried rope, turns it back into rags so that a second
 * craft is possible. The static lookups use LINQ Single, so a missing or doubled quest or location
 * also fails the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelleLio.Engine;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Mapping;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

// Crafting, skills, the journal, the map and the quests, driven as the player would from a new game on easy without the tutorial.
[Collection("Engine")]
public class CraftingTests : GameTest
{
    /// <summary>
    /// Screen path of the rope recipe in the journal's first crafting slot; tests append /Title,
    /// /Craft and similar parts to it.
    /// </summary>
    private const string Rope = "Character/Journal/Crafting/Slot0/recipe_rope";

    public CraftingTests() : base("crafting")
    {
        // xUnit builds a new instance for each test, so every test gets its own new game;
        // Tutorial/Previous turns the tutorial off, and the 12-second wait runs before any test's
        // first step.
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/New", "click Canvas/NewGame/Tutorial/Previous", "click Canvas/NewGame/Start",
            "wait 12");
    }

    /// <summary>
    /// Counts the container entries whose ReferenceId matches.
    /// </summary>
    private static int Count(string id) => SurvivorCore.InstanceEquipmentModule.ItemContainer.Count(x => x.ReferenceId == id);

    /// <summary>
    /// Single throws when the quest has no runtime or more than one, which fails the test on its
    /// own.
    /// </summary>
    private static QuestRuntime Runtime(Quest quest) => QuestManager.Instance.RuntimeQuests.Single(x => x.Data == quest);

    private static SurvivorMappingLocation Lighthouse => SurvivorCore.InstanceMappingModule.LocationInstances.Single(x => x.LocationId == GameData.LocationLighthouse);

    private static int CraftingLevel => SurvivorCore.InstanceSkillModule.GetLevel(GameData.SkillCrafting);

    // The radio starts the camp quest; its supplies give two rags, two sticks and two pushpins.
    private void StartCampAndTakeSupplies()
    {
        Do("look Camp/Radio", "press interaction_use", "look Camp/Supplies", "press interaction_use", "wait 1");
    }

    // From the journal: the rope's context menu in the backpack salvages it, and back to the journal.
    private void SalvageTheRope()
    {
        // Builds the backpack slot path from the rope's grid position, so it works wherever the
        // rope was put; FindItem must find a rope.
        var rope = SurvivorCore.InstanceEquipmentModule.FindItem(GameData.Rope);
        Do("press ui_inventory", "click Character/Inventory/Categories/Craft",
            $"click Character/Inventory/Backpack/Craft/Slot_{rope.inventoryGridPositionX}_{rope.inventoryGridPositionY} right",
            "click Character/Inventory/Context/Expanded/Salvage", "press ui_journal");
    }

    [Fact]
    public void CraftingFromTheJournalTakesTheMaterialsAddsTheItemAndAPointAndWithoutMaterialsDoesNothing()
    {
        StartCampAndTakeSupplies();
        Do("press ui_journal");
        Assert.Contains(Rope + "/Title: Rope", Screen);
        Assert.Contains(Rope + "/Requirements/Requirement(Clone)/Name: Rag", Screen);
        Assert.Contains(Rope + "/Craft/Label: Craft", Screen);
        // Until the crafting skill reaches level 2, the snare's title stays Unknown and shows the
        // level it needs.
        Assert.Contains(Screen, x => x.EndsWith("/recipe_snare/Title: Unknown | (Lvl. 2)"));

        // Worked through: the supplies give 2 rags and 2 sticks, and the rope takes both rags and
        // one stick, leaving 0 rags, 1 stick and 1 rope; the craft raises the items-crafted stat
        // and the crafting level to 1.
        Do("click " + Rope + "/Craft", "wait 1");
        Assert.Equal(1, Count("rope"));
        Assert.Equal(0, Count("cloth_rag"));
        Assert.Equal(1, Count("wood_stick"));
        Assert.Equal(1, SessionManager.Instance.StatsGetValue(GameData.StatItemsCrafted));
        Assert.Contains("HUD/NoticeArea/Notices/Notice(Clone)/Label: Crafting +1", Screen);
        Assert.Equal(1, CraftingLevel);

        // The mistake: crafting again without the rags. The journal says so and the craft takes and gives nothing.
        Assert.Contains(Rope + "/Craft [button, disabled]", Screen);
        Assert.Contains(Rope + "/Craft/Label: Missing materials", Screen);
        Assert.False(SurvivorCore.InstanceCraftModule.CanCraft(GameData.RecipeRope));
        Do("click " + Rope + "/Craft", "wait 1");
        Assert.Equal(1, Count("rope"));
        Assert.Equal(1, Count("wood_stick"));
        Assert.Equal(1, SessionManager.Instance.StatsGetValue(GameData.StatItemsCrafted));
        AssertClean();
    }

    [Fact]
    public void SalvagingAndCraftingAgainLevelsTheSkillUpRevealingTheSnareInTheJournal()
    {
        StartCampAndTakeSupplies();
        // One craft gives crafting level 1 and leaves one stick.
        Do("press ui_journal", "click " + Rope + "/Craft", "wait 1");
        SalvageTheRope();
        // Salvaging gives back both rags and takes the rope, so a second rope can be crafted with
        // the remaining stick.
        Assert.Equal(0, Count("rope"));
        Assert.Equal(2, Count("cloth_rag"));
        Do("click Character/Journal/Sections/Skills");
        Assert.Contains("Character/Journal/Skills/skill_crafting/Level: Level 1", Screen);

        // The second craft is the second skill point: level 2, which unlocks the snare and
        // announces it as a new blueprint.
        Do("click Character/Journal/Sections/Crafting", "click " + Rope + "/Craft", "wait 1");
        Assert.Equal(2, CraftingLevel);
        Assert.Contains("HUD/BigNotice/Label: Snare", Screen);
        Assert.Contains("HUD/BigNotice/Category: New blueprint", Screen);
        Assert.Contains(Screen, x => x.EndsWith("/recipe_snare/Title: Snare"));
        Do("click Character/Journal/Sections/Skills");
        Assert.Contains("Character/Journal/Skills/skill_crafting/Level: Level 2", Screen);
        AssertClean();
    }

    [Fact]
    public void TheCampQuestProgressesByPickupCraftLootLocationAndSleepThenItsFollowUpAlsoAfterALoadEndsTheGameWithTheCredits()
    {
        StartCampAndTakeSupplies();
        Assert.Contains("HUD/Quest/Objective: Craft a rope", Screen);
        // The requirement line lists each material as have/need with a trailing separator; the
        // supplies already cover the rope's 2 rags and 1 stick.
        Assert.Contains("HUD/Quest/Data/Requirements: Rag 2/2 | Stick 1/1 | ", Screen);

        Do("press ui_journal", "click " + Rope + "/Craft", "press ui_journal");
        // The rope leaves one stick, hence 1/3 for the next objective, and the woodpile's pickup
        // then completes it.
        Assert.Contains("HUD/Quest/Objective: Gather three sticks", Screen);
        Assert.Contains("HUD/Quest/Data/Requirements: Stick 1/3 | ", Screen);
        Do("look Camp/Woodpile", "press interaction_use", "wait 1");
        Assert.Contains("HUD/Quest/Objective: Find the lighthouse", Screen);
        // Only the prefix and the metre unit are checked, so the distance itself may vary.
        Assert.Contains(Screen, x => x.StartsWith("HUD/QuestPings/Ping0/Distance: ") && x.EndsWith(" m"));

        Do("look Lighthouse", "wait 4");
        Assert.Contains("HUD/Quest/Objective: Rest for an hour", Screen);
        Assert.Equal(SurvivorMappingLocation.LocationState.Revealed, Lighthouse.ActualLocationStatus);
        // Resting on the bedroll finishes the camp's last objective, and the signal quest becomes
        // active in its place.
        Do("look Island/Shelter/Bedroll", "press interaction_use", "wait 8");
        Assert.True(Runtime(GameData.QuestCamp).IsComplete);
        Assert.True(Runtime(GameData.QuestSignal).IsActive);
        Assert.Contains("HUD/Quest/Objective: Light the beacon", Screen);
        // The signal objective's start event sent the flare up, 30 m over the ground 50 m east of the lighthouse.
        GameObject flare = UnityEngine.Object.FindObjectsOfType<Light>().Single(x => x.name == "Flare(Clone)").gameObject;
        // The flare's position is a computed float, so up to 0.01 m off is accepted.
        Assert.InRange(Vector3.Distance(new Vector3(110f, 30f, 60f), flare.transform.position), 0f, 0.01f);
        // The save on waking was written before the signal quest started: Continue starts it again.
        Do("press ui_escape", "wait 1", "click Pause/Buttons/QuitToMenu", "click Globals/Modal/Buttons/Ok", "wait 1", "click Canvas/MainMenu/Buttons/Continue", "wait 1");
        Assert.Contains("HUD/Quest/Objective: Light the beacon", Screen);

        Do("look Lighthouse/Beacon", "press interaction_use", "wait 1");
        Assert.True(Runtime(GameData.QuestSignal).IsComplete);
        Assert.Contains("HUD/HeadsUp/Title: Quest complete", Screen);
        Assert.Contains("HUD/HeadsUp/Subtext: Signal", Screen);
        Assert.Contains("Globals/Modal/Title: Rescued", Screen);
        Do("click Globals/Modal/Buttons/Ok", "wait 1");
        Assert.Contains("HUD/Credits/Entry: Thank you for playing", Screen);
        Do("wait 10");
        Assert.False(UnitySceneManager.GetSceneByName(GameStart.GameplayScene).isLoaded);
        Assert.Contains("Canvas/MainMenu/Buttons/New [button]", Screen);
        AssertClean();
    }

    [Fact]
    public void TheLighthouseIsFoundByWalkingUpToItAndTheMapShowsItThePlayerAndThePinsPlaced()
    {
        StartCampAndTakeSupplies();
        Do("press ui_map");
        Assert.DoesNotContain(Screen, x => x.Contains("Locations/Location(Clone)"));
        Assert.Contains("Character/Map/Pins: Pins used 0/2", Screen);
        Do("press ui_map", "look Lighthouse", "wait 4");
        Assert.Equal(SurvivorMappingLocation.LocationState.Revealed, Lighthouse.ActualLocationStatus);
        Assert.Equal(2, SurvivorCore.InstanceMappingModule.InterfacePings);
        Do("wait 8");
        Assert.Contains("HUD/HeadsUp/Title: Location revealed: Lighthouse", Screen);
        // The character screen's Map tab counts them until the map is opened.
        Do("press ui_inventory");
        Assert.Contains("Character/Tabs/Map/Ping/Count: 2", Screen);

        Do("click Character/Tabs/Map", "wait 1");
        Assert.Contains("Character/Map/Scroll/Maps/Locations/Location(Clone)/Name: Lighthouse", Screen);
        Assert.Equal(0, SurvivorCore.InstanceMappingModule.InterfacePings);
        Assert.DoesNotContain(Screen, x => x.StartsWith("Character/Tabs/Map/Ping"));
        RectTransform maps = (RectTransform)PlayerConsole.Find("Character/Map/Scroll/Maps").transform;
        // Assert.Equal uses the stub's exact Equals, not its approximate ==, so the scale must be
        // exactly 2 on each axis.
        Assert.Equal(new Vector3(2f, 2f, 2f), maps.localScale);
        Vector2 player = new Vector2(SurvivorCore.Instance.transform.position.x, SurvivorCore.Instance.transform.position.z);
        // The player marker's anchored position must equal the survivor's world x and z, so the
        // marker is placed in world units and the Maps parent's scale does the zooming.
        Assert.Equal(player, ((RectTransform)PlayerConsole.Find("Character/Map/Scroll/Maps/Player").transform).anchoredPosition);

        // Scrolling zooms out, down to the map's smallest scale.
        Do("scroll Character/Map/Scroll -5");
        // Precision 3 rounds both values to three decimals before comparing; a scroll of -5 takes
        // the scale from 2 to 1.5.
        Assert.Equal(1.5f, maps.localScale.x, 3);
        Do("scroll Character/Map/Scroll -50");
        // A scroll of -50 would go far below the smallest scale, so the result shows the clamp at
        // 0.8.
        Assert.Equal(0.8f, maps.localScale.x, 3);

        // A pin where the pointer is; the survivor carries two.
        Do("point 120 80", "press ui_map_pushpin");
        Assert.Contains("Character/Map/Pins: Pins used 1/2", Screen);
        // The test counts Pins entries other than Vector2.zero as placed; exactly one must be.
        Assert.Single(SurvivorCore.InstanceMappingModule.Pins, x => x != Vector2.zero);
        AssertClean();
    }

    [Fact]
    public void SkillsQuestsTheMapAndTheStudiedManualComeBackFromASaveAsTheyWere()
    {
        StartCampAndTakeSupplies();
        Do("press ui_journal", "click " + Rope + "/Craft", "wait 1");
        SalvageTheRope();
        // After the salvage, the journal is shut and opened again before the second craft, which
        // gives crafting level 2; then the lighthouse is revealed and the map opened for a pin.
        Do("press ui_journal", "press ui_journal", "click " + Rope + "/Craft", "press ui_journal", "look Lighthouse", "wait 4", "press ui_map");
        Do("point 120 80", "press ui_map_pushpin", "press ui_map");
        // The pin is kept for comparison after loading, since its position comes from the pointer.
        Vector2 pin = SurvivorCore.InstanceMappingModule.Pins[0];
        Assert.Equal(2, CraftingLevel);
        // The manual is studied before sleeping so that its finished research is in the save.
        Do("look Camp/Manual", "press interaction_use", "wait 4");
        Do("look Island/Shelter/Bedroll", "press interaction_use", "wait 6");

        // Assert.Single checks that there is exactly one .sav file and returns its path.
        string path = Assert.Single(Directory.GetFiles(Path.Combine(dataRoot, GameStart.ProductName, "Saves"), "*.sav"));
        // The file is a JSON list of SaveContainer, keyed here by Id; ToDictionary throws if two
        // containers share an Id.
        Dictionary<string, SaveContainer> save = JsonConvert.DeserializeObject<List<SaveContainer>>(File.ReadAllText(path)).ToDictionary(x => x.Id);
        Assert.Equal(2, save["survivorSkills"].GetEntry<int>("skill_crafting"));
        Assert.True(save["survivorQuests"].GetEntry<bool>("q_camp_on"));
        // Objective index 2 comes after the rope craft at index 1; no sticks were gathered, so the
        // quest stays there even with the lighthouse revealed.
        Assert.Equal(2, save["survivorQuests"].GetEntry<int>("q_camp_obj"));
        Assert.Equal("q_camp", save["survivorQuests"].GetEntry<string>("sys_tracked_quest"));
        Assert.Equal((int)SurvivorMappingLocation.LocationState.Revealed, save["survivorMapping"].GetEntry<int>(GameData.LocationLighthouse));
        Assert.True(save.Single(x => x.Key.StartsWith("researchable_")).Value.GetEntry<bool>("complete"));

        Do("press ui_escape", "wait 1", "click Pause/Buttons/QuitToMenu", "click Globals/Modal/Buttons/Ok", "wait 1");
        // The menu lists this one save; selecting it and pressing Load brings it back before the
        // half-second wait ends.
        Do("click Canvas/MainMenu/Buttons/Load", "wait 1", "click Canvas/LoadGame/List/Save(Clone)", "click Canvas/LoadGame/Load", "wait 0.5");
        Assert.Equal(2, CraftingLevel);
        QuestRuntime camp = Runtime(GameData.QuestCamp);
        Assert.True(camp.IsActive && !camp.IsComplete);
        Assert.Equal(2, camp.CurrentObjective);
        Assert.True(camp.CurrentObjectiveRuntime.IsActive);
        Assert.True(camp.Objectives[1].IsComplete);
        // Assert.Same requires the tracked quest to be the very runtime object, not an equal one.
        Assert.Same(camp, QuestManager.Instance.TrackedRuntimeQuest);
        Assert.Equal(SurvivorMappingLocation.LocationState.Revealed, Lighthouse.ActualLocationStatus);
        Assert.Equal(pin, SurvivorCore.InstanceMappingModule.Pins[0]);
        Do("look Camp/Manual");
        // The manual's prompt reads Already studied, so the research state came back as well.
        Assert.Contains("HUD/Interaction/Main/Info: Already studied", Screen);
        AssertClean();
    }

    [Fact]
    public void ALeanToIsChosenInTheJournalPlacedWithItsPreviewThenBuiltByBringingEachMaterialToItsSite()
    {
        StartCampAndTakeSupplies();
        // The woodpile adds sticks, and the player is left looking at the clearing when the
        // journal opens.
        Do("look Camp/Woodpile", "press interaction_use", "wait 1", "look Camp/Clearing", "press ui_journal");
        Assert.Contains("Character/Journal/Crafting/Slot1/build_leanto/Title: Lean-to", Screen);
        Do("click Character/Journal/Crafting/Slot1/build_leanto/Craft", "wait 1");
        // Choosing the build closes the character screen, so Find gives null for it.
        Assert.False(PlayerConsole.Find("Character") != null);
        Assert.Contains("HUD/Building/Controls: [LMB] Place [SCROLL] Rotate [RMB] Cancel", Screen);
        GameObject preview = SurvivorCore.InstanceBuildModule.PreviewObject;
        Assert.Equal(new Vector3(4f, 0f, 2f), preview.transform.position);
        Assert.False(preview.GetComponent<BoxCollider>().enabled);
        // The wheel turns the preview.
        Do("scroll 3");
        // Only the direction of the turn is checked, not how far a wheel step turns.
        Assert.True(preview.transform.rotation.eulerAngles.y > 0f);

        // Placing removes the preview and the building HUD and leaves a Buildable site at the
        // preview's position.
        Do("press interaction_item_action_1", "wait 1");
        Assert.Null(SurvivorCore.InstanceBuildModule.PreviewObject);
        Assert.DoesNotContain(Screen, x => x.StartsWith("HUD/Building/"));
        Buildable site = UnityEngine.Object.FindObjectsOfType<Buildable>().Single();
        Assert.Equal(new Vector3(4f, 0f, 2f), site.transform.position);

        Do("look LeanToSite(Clone)", "press interaction_use", "wait 1");
        // Worked through: 3 sticks remain after the first delivery; three more presses bring them
        // to 1 and use one of the 2 rags, after which the site has become the built lean-to.
        Assert.Equal(3, Count("wood_stick"));
        Do("press interaction_use", "wait 1", "press interaction_use", "wait 1", "press interaction_use", "wait 1");
        Assert.Equal(1, Count("wood_stick"));
        Assert.Equal(1, Count("cloth_rag"));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Buildable>());
        BoxCollider built = UnityEngine.Object.FindObjectsOfType<BoxCollider>().Single(x => x.name == "LeanTo(Clone)");
        Assert.Equal(new Vector3(4f, 0f, 2f), built.transform.position);
        AssertClean();
    }

    [Fact]
    public void TheCabinTeachesABlueprintByWalkingInAndTheManualOneByStudyingItThroughATimeLapse()
    {
        // The bandage blueprint is checked as absent first, so the cabin alone teaches it.
        Assert.False(SurvivorCore.InstanceCraftModule.BlueprintsAvailableFor(GameData.RecipeBandage));
        Do("look Camp/Cabin", "wait 1");
        Assert.Equal(1, Count("blueprint_bandage"));
        Assert.True(SurvivorCore.InstanceCraftModule.BlueprintsAvailableFor(GameData.RecipeBandage));
        Assert.Contains("HUD/BigNotice/Label: Bandage", Screen);
        Assert.Contains("HUD/BigNotice/Category: New blueprint", Screen);

        // Game minutes are read before studying to measure the time lapse.
        int minutes = EnvironmentCore.Instance.GameplayMinutes;
        Do("look Camp/Manual", "press interaction_use", "wait 0.5");
        Assert.Contains("HUD/Researching/Title: Studying the manual", Screen);
        // Studying pauses the survivor, and the pause ends with the research.
        Assert.True(SurvivorCore.Instance.Paused);
        Do("wait 3");
        Assert.Equal(1, Count("blueprint_torch"));
        // Three seconds of waiting must cover between 45 and 78 game minutes.
        Assert.InRange(EnvironmentCore.Instance.GameplayMinutes - minutes, 45, 78);
        Assert.False(SurvivorCore.Instance.Paused);
        Assert.Contains("HUD/Interaction/Main/Info: Already studied", Screen);
        Do("press ui_journal");
        Assert.Contains(Screen, x => x.EndsWith("/recipe_torch/Title: Torch"));
        Assert.Contains(Screen, x => x.EndsWith("/recipe_bandage/Title: Bandage"));
        Do("click Character/Journal/Sections/Notes");
        Assert.Contains("Character/Journal/Notes/Bandage/Text: Tear a rag into strips.", Screen);
        // The manual also taught the rose hip: its name and its use, pinged until the flora section is opened.
        Assert.Contains("Character/Journal/Sections/FloraPing/Count: 2", Screen);
        Do("click Character/Journal/Sections/Flora");
        Assert.Contains("Character/Journal/Flora/Slot0/Rosehip/Title: Rose hip", Screen);
        Assert.Contains("Character/Journal/Flora/Slot0/Rosehip/Effect: Eases hunger a little.", Screen);
        // Opening Flora clears its ping, and no other journal ping count is left.
        Assert.DoesNotContain(Screen, x => x.StartsWith("Character/Journal/") && x.Contains("Ping/Count"));
        AssertClean();
    }

    [Fact]
    public void TheJournalPingsNewBlueprintsUntilItsCraftingSectionIsOpenedAndTurnsItsPages()
    {
        // Skills is opened before the journal closes; the cabin's new blueprint then pings both
        // the journal and its crafting section.
        Do("press ui_journal", "click Character/Journal/Sections/Skills", "press ui_journal", "look Camp/Cabin", "wait 1", "press ui_journal");
        Assert.Contains("Character/Journal/Ping/Count: 1", Screen);
        Assert.Contains("Character/Journal/Sections/CraftingPing/Count: 1", Screen);
        // The section opened last stays chosen, and its button is disabled.
        Assert.Contains("Character/Journal/Sections/Skills [button, disabled]", Screen);

        Do("click Character/Journal/Sections/Crafting", "wait 1");
        // Opening Crafting clears every journal ping and empties NewCraftsPings.
        Assert.DoesNotContain(Screen, x => x.StartsWith("Character/Journal/") && x.Contains("Ping/Count"));
        Assert.Empty(SurvivorCore.InstanceCraftModule.NewCraftsPings);
        // At first only Right is offered; after two turns currentPaper is 3, and only Left
        // remains.
        Assert.Contains("Character/Journal/Right [button]", Screen);
        Assert.DoesNotContain("Character/Journal/Left [button]", Screen);
        Do("click Character/Journal/Right", "click Character/Journal/Right", "wait 1");
        Assert.Equal(3, PlayerConsole.Find("Character/Journal/Crafting").GetComponent<BookCurlPro.BookPro>().currentPaper);
        Assert.Contains("Character/Journal/Left [button]", Screen);
        Assert.DoesNotContain("Character/Journal/Right [button]", Screen);
        AssertClean();
    }

    [Fact]
    public void TheJournalListsTheActiveQuestsWithTheirObjectivesAndTracksTheOneChosen()
    {
        StartCampAndTakeSupplies();
        Assert.Contains("HUD/Quest/Title: Make camp", Screen);
        Do("press ui_journal", "click Character/Journal/Sections/Quests");
        Assert.Contains("Character/Journal/Quests/Quest0/Lines/Title: A place to sleep", Screen);
        Assert.Contains("Character/Journal/Quests/Quest1/Lines/Title: Make camp", Screen);
        // Finished objectives are struck through with <s> tags, and the list ends with the current
        // one, Craft a rope.
        Assert.Contains(Screen, x => x.StartsWith("Character/Journal/Quests/Quest1/Lines/Objectives: - <s>") && x.Contains("Pick up the supplies")
            && x.EndsWith("- Craft a rope | "));

        Do("click Character/Journal/Quests/Quest0/Lines/Track", "press ui_journal", "wait 1");
        // Tracking the shelter quest in the journal switches the HUD's quest title to it once the
        // journal is closed.
        Assert.Same(QuestManager.Instance.RuntimeQuests.Single(x => x.Data == GameData.QuestShelter), QuestManager.Instance.TrackedRuntimeQuest);
        Assert.Contains("HUD/Quest/Title: A place to sleep", Screen);
        AssertClean();
    }

    [Fact]
    public void ThroughTheBinocularsTheSurvivorFindsThePeakFarOffWhileHoldingItInView()
    {
        // Picking up the binoculars and pressing item slot 2 puts them in hand.
        Do("look Lookout/Binoculars", "press interaction_use", "wait 1", "press interaction_item_slot_2", "wait 1");
        Assert.Equal("binoculars", SurvivorCore.InstanceEquipmentModule.EquipmentHandheldInstance.ItemInstance.ReferenceId);
        SurvivorMappingLocation peak = SurvivorCore.InstanceMappingModule.LocationInstances.Single(x => x.LocationId == "peak");
        Do("look Lookout/Post", "look Lookout/Sign");
        // The peak stays more than 150 m away, so it is found from afar rather than by walking up
        // to it.
        Assert.True(Vector3.Distance(SurvivorCore.Instance.transform.position, peak.transform.position) > 150f);

        Do("press interaction_item_action_2 3");
        // A press of 3 brings up the reticle but does not discover the peak; one of 4 and two more
        // seconds do, and then the reticle is gone.
        Assert.Contains("Lens/Binoculars/Reticle: ( + )", Screen);
        Assert.Equal(SurvivorMappingLocation.LocationState.Undiscovered, peak.ActualLocationStatus);
        Do("press interaction_item_action_2 4", "wait 2");
        Assert.Equal(SurvivorMappingLocation.LocationState.Discovered, peak.ActualLocationStatus);
        Assert.DoesNotContain("Lens/Binoculars/Reticle: ( + )", Screen);
        Assert.False(SurvivorCore.Instance.Paused);
        AssertClean();
    }
}
