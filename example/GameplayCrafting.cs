/*
 * Sets up the crafting side of the island when BuildCraftingPart runs with the player object. It
 * first configures the player's skill, crafting, mapping and building components. It then builds
 * the lean-to prefabs, the camp, lighthouse and flare, the HUD views, the binoculars, the journal
 * and the map screen. Small helpers (Interactable, Section, Book, Ping, RequirementTemplate,
 * OnTab) reduce each repeated object setup to one call. The builders share the class's static
 * views (subtitle, characterView, characterTabs), and the journal and map attach their setup
 * methods to tab clicks and UI events.
 */
using System.Collections.Generic;
using BookCurlPro;
using Doozy.Engine.UI;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Building;
using MelleLio.Game.Survivor.Crafting;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Mapping;
using MelleLio.Game.Survivor.Skills;
using MelleLio.UI.Character.Journal.Crafting;
using MelleLio.UI.Character.Journal.Quests;
using MelleLio.UI.Character.Journal.Skills;
using MelleLio.UI.HUD;
using MelleLio.UI.World.Timelapse;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Crafting's part of the island: the camp (a radio starting the camp quest, supplies and a woodpile to pick up, a clearing to build
// on, a cabin teaching a blueprint, a manual to study), the lean-to's site, the lighthouse location with its beacon, the flare event,
// the binoculars and the peak only they find; the HUD's quest line, pings, building controls, notifications, time-lapse and credits;
// the journal's sections (crafting, skills, quests, notes, flora, afflictions) and the map screen.
public static partial class Gameplay
{
    /// <summary>
    /// The player's SurvivorSkills, SurvivorCraft, SurvivorMapping and SurvivorBuilding components
    /// must already exist, since each GetComponent result is used with no null check; in every Kit
    /// call, field names and values alternate.
    /// </summary>
    static partial void BuildCraftingPart(GameObject player)
    {
        // The same skill asset goes to SurvivorCraft as its crafting skill below, and it is the
        // only skill the journal's Skills book lists.
        player.GetComponent<SurvivorSkills>().ReferenceSkillSet.Add(GameData.SkillCrafting);
        // The new-blueprint locale id here is the same one SurvivorBuilding receives, so
        // blueprints from crafting and from building use one message.
        Kit.Set(player.GetComponent<SurvivorCraft>(), "skillCrafting", GameData.SkillCrafting, "skillEffectorDurability", GameData.SkillDurability,
            "sessionTrackingOnCraft", GameData.StatItemsCrafted, "newBlueprintLocaleId", "journal_new_blueprint");
        // One map, the island map item, which is also the map piece of the lighthouse location and
        // the only map the map screen describes; the pushpin item set here is also among the
        // supplies' yield.
        Kit.Set(player.GetComponent<SurvivorMapping>(), "maps", new List<SurvivorMappingMap> { new SurvivorMappingMap { itemReference = GameData.IslandMap } },
            "pushpinInstances", new List<Color> { Color.red, Color.blue }, "pushpinReference", GameData.Pushpin, "locationRevealFormatLocaleId", "map_revealed",
            "locationDiscoveredFormatLocaleId", "map_discovered", "trackingOnLocationDiscovered", "");
        // The obstacle mask is the Interactable layer, the layer that Interactable() and the
        // lean-to site put their objects on, and the placement mask is Default.
        Kit.Set(player.GetComponent<SurvivorBuilding>(), "buildingObstacleMask", (LayerMask)LayerMask.GetMask("Interactable"),
            "buildingPlacementMask", (LayerMask)LayerMask.GetMask("Default"), "newBlueprintLocaleId", "journal_new_blueprint");
        BuildLeanTo();
        BuildCamp();
        // The quest HUD is built under the subtitle's parent, which must carry a Canvas for the
        // notification queue; the journal and the map need children named Journal and Map under
        // the character view.
        BuildQuestHud(subtitle.transform.parent);
        BuildBinoculars(player);
        BuildJournal(characterView.transform.Find("Journal"));
        BuildMapScreen(characterView.transform.Find("Map"));
    }

    private static void BuildCamp()
    {
        GameObject camp = Kit.Obj("Camp");
        // With the camp at (4, 0, -4), the Interactable children below take their positions
        // relative to it, for example the radio at its origin.
        Place(camp, new Vector3(4f, 0f, -4f), 0f);
        // The clearing's vector adds the camp's position, so (0, 0, 6) becomes (4, 0, 2).
        Place(Kit.Obj("Clearing", camp), new Vector3(0f, 0f, 6f) + camp.transform.position, 0f);
        // The radio starts the camp quest, whose first objective the supplies below are tied to.
        Interactable("Radio", camp, new Vector3(0f, 0f, 0f), "entity_radio", "entity_use", go => Kit.Add<QuestStarter>(go, "questTrigger", GameData.QuestCamp));
        // Yields 2 rags, 2 sticks and 2 pushpins and fires the supplies trigger; it is passed the
        // camp quest's first objective, which the woodpile below is not.
        Interactable("Supplies", camp, new Vector3(4f, 0f, 0f), "entity_supplies", "entity_take", go => Kit.Add<QuestPickup>(go,
            "requiredQuestObj", GameData.QuestCamp.objectives[0], "onPickupTrigger", GameData.TriggerSupplies,
            "yieldItems", new List<EquipmentItemStack> { new EquipmentItemStack(GameData.Rag, 2), new EquipmentItemStack(GameData.Stick, 2),
            new EquipmentItemStack(GameData.Pushpin, 2) }));
        GameObject cabin = Kit.Obj("Cabin", camp);
        cabin.transform.localPosition = new Vector3(0f, 0f, -10f);
        // A 4 × 3 × 4 trigger box raised by half its height (1.5), so its floor is at the cabin's
        // origin; the knowledge volume on it yields the bandage blueprint, the Notes book's only
        // entry.
        Kit.Add<BoxCollider>(cabin, "isTrigger", true, "size", new Vector3(4f, 3f, 4f), "center", new Vector3(0f, 1.5f, 0f));
        Kit.Add<SurvivorKnowledgeVolume>(cabin, "blueprintYield", GameData.BlueprintBandage);
        // Placed beside the cabin (local z -10 for both, 8 m apart on x); one in-game hour passes
        // while studying, and the yield is the torch blueprint plus a reveal of rosehip, the Flora
        // book's only plant.
        Interactable("Manual", camp, new Vector3(-8f, 0f, -10f), "entity_manual", "entity_study", go => Kit.Add<Researchable>(go,
            "hoursToPass", 1, "hourRealtimeDuration", 1f, "researchedLocaleId", "entity_researched", "titleLocaleId", "research_manual",
            "yieldBlueprint", GameData.BlueprintTorch, "revealItem", new List<EquipmentItem> { GameData.Rosehip }));
        // Only 2 sticks, with no required objective and an empty trigger, so it is wired apart
        // from the camp quest.
        Interactable("Woodpile", camp, new Vector3(-4f, 0f, 0f), "entity_woodpile", "entity_take", go => Kit.Add<QuestPickup>(go,
            "onPickupTrigger", "", "yieldItems", new List<EquipmentItemStack> { new EquipmentItemStack(GameData.Stick, 2) }));

        GameObject lighthouse = Kit.Obj("Lighthouse");
        Place(lighthouse, new Vector3(60f, 0f, 60f), 0f);
        // Discovered within 30 and revealed within 5; discovery fires the lighthouse quest
        // trigger, and both item lists are given as new empty lists, not left null.
        Kit.Add<SurvivorMappingLocation>(lighthouse, "locationId", GameData.LocationLighthouse, "locationName", "location_lighthouse",
            "mapPiece", GameData.IslandMap, "locationDiscoverRadius", 30f, "locationRevealRadius", 5f,
            "sessionTrackerOnReveal", "", "sessionTrackerOnDiscover", "", "questTrackingTriggerOnDiscover", GameData.TriggerLighthouse,
            "questTrackingTriggerOnReveal", "", "revealingItemList", new List<EquipmentItem>(), "discoveringItemList", new List<EquipmentItem>());
        // Fresh empty UnityEvents keep both event fields non-null; using the beacon fires the
        // signal trigger.
        Interactable("Beacon", lighthouse, new Vector3(0f, 0f, 8f), "entity_beacon", "entity_use", go => Kit.Add<QuestTrigger>(go,
            "questTriggerString", GameData.TriggerSignal, "onBeginEvent", new UnityEvent(), "onEndEvent", new UnityEvent()));

        // The flare the signal quest's start fires: a light over the terrain of the shore 50 m east of the lighthouse.
        GameObject shore = Kit.Obj("Shore", lighthouse);
        // The terrain layer set here is the one the flare's layerTerrain mask includes.
        shore.layer = LayerMask.NameToLayer("Terrain");
        // Height 1 with center y -0.5 puts the box's top face at the shore's origin height; center
        // x 50 is the shore's 50 m offset.
        Kit.Add<BoxCollider>(shore, "size", new Vector3(20f, 1f, 20f), "center", new Vector3(50f, -0.5f, 0f));
        GameObject flare = Kit.Obj("FlareEvent");
        // The flare sits on the lighthouse, turned 90°, and its spawn distance of 50 matches the
        // shore box's offset along x.
        Place(flare, lighthouse.transform.position, 90f);
        // The flare prefab is only a Light, handed to the rush as the light it uses.
        GameObject light = EngineHost.Prefab("Flare", go => go.AddComponent<Light>());
        ScriptedEventAdrenalineRush rush = Kit.Add<ScriptedEventAdrenalineRush>(flare, "distanceToSpawn", 50f, "lightPrefab", light,
            "layerTerrain", (LayerMask)LayerMask.GetMask("Terrain"));
        // The event is built after the rush component exists, because its OnEventBegins must be
        // bound to that instance; the listener fires it when the flare event id is queried.
        var onFlare = new UnityEvent();
        onFlare.AddListener(rush.OnEventBegins);
        Kit.Add<QuestEventListener>(flare, "eventId", GameData.EventFlare, "onEventQuerried", onFlare);
    }

    // The lean-to's site (the preview the player places, then fills with the materials one use at a time) and the finished lean-to.
    private static void BuildLeanTo()
    {
        // The finished lean-to only gets a 2 × 1.5 × 2 collider raised by 0.75 so its floor is at
        // the prefab's origin.
        GameObject built = EngineHost.Prefab("LeanTo", go => Kit.Add<BoxCollider>(go, "size", new Vector3(2f, 1.5f, 2f), "center", new Vector3(0f, 0.75f, 0f)));
        GameObject site = EngineHost.Prefab("LeanToSite", go =>
        {
            // The Interactable layer makes the site an obstacle for the building mask set in
            // BuildCraftingPart, like the other interactables.
            go.layer = LayerMask.NameToLayer("Interactable");
            Kit.Add<BoxCollider>(go, "size", new Vector3(2f, 1f, 2f), "center", new Vector3(0f, 0.5f, 0f));
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            InteractionEntity entity = Kit.Add<InteractionEntity>(go, "hoverTitleLocaleId", "build_leanto", "hoverDescriptionLocaleId", "entity_use");
            var pieces = new List<GameObject>();
            // Four pieces, passed to Buildable as its preview instances; each has its own renderer
            // and an empty child named Missing.
            for (int i = 0; i < 4; i++)
            {
                GameObject piece = Kit.Obj("Piece" + i, go);
                piece.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
                Kit.Obj("Missing", piece);
                pieces.Add(piece);
            }
            // The audio source is added in the same call, so Buildable holds the site's only
            // AudioSource.
            Kit.Add<Buildable>(go, "recipe", GameData.BuildLeanTo, "previewInstances", pieces, "previewMaterial", new Material((Shader)null),
                "harvestableAudio", go.AddComponent<AudioSource>(), "requirementStringLocaleId", "build_required");
            // As in Interactable(), the trigger comes last, after the entity it targets and the
            // Buildable exist on the site.
            Kit.Add<InteractionTrigger>(go, "interactableTarget", entity);
        });
        // The recipe gets both prefabs, and the site's Buildable refers back to this recipe, so
        // recipe and site point at each other.
        Kit.Set(GameData.BuildLeanTo, "resultBuilding", built, "resultBuildingPreview", site);
    }

    /// <summary>
    /// Builds a named child of parent at a local position on the Interactable layer, with a 1 m box
    /// collider whose bottom is at the object's origin (center 0.5). The entity gets the hover
    /// title and description keys, logic adds the behaviour component, and only then is the
    /// InteractionTrigger added pointing at the entity.
    /// </summary>
    private static void Interactable(string name, GameObject parent, Vector3 position, string title, string description, System.Action<GameObject> logic)
    {
        GameObject go = Kit.Obj(name, parent);
        go.transform.localPosition = position;
        go.layer = LayerMask.NameToLayer("Interactable");
        Kit.Add<BoxCollider>(go, "size", new Vector3(1f, 1f, 1f), "center", new Vector3(0f, 0.5f, 0f));
        InteractionEntity entity = Kit.Add<InteractionEntity>(go, "hoverTitleLocaleId", title, "hoverDescriptionLocaleId", description);
        logic(go);
        Kit.Add<InteractionTrigger>(go, "interactableTarget", entity);
    }

    // The binoculars in the survivor's hand (beside the handheld items of each tool slot), their views, the peak far off that only
    // they find, and the lookout: standing at its post facing its sign turns the survivor toward the peak.
    private static void BuildBinoculars(GameObject player)
    {
        GameObject pickup = Kit.Obj("Lookout");
        Interactable("Binoculars", pickup, new Vector3(-8f, 0f, 4f), "item_binoculars", "entity_take", go => Kit.Add<QuestPickup>(go,
            "onPickupTrigger", "", "yieldItems", new List<EquipmentItemStack> { new EquipmentItemStack(GameData.Binoculars, 1) }));
        Vector3 peak = new Vector3(-150f, 0f, 150f);
        Vector3 sign = new Vector3(-20f, 1.6f, 20f);
        // The direction from the peak to the sign, flattened: (-20 - -150, 0, 20 - 150) = (130, 0,
        // -130), normalized to about (0.707, 0, -0.707).
        Vector3 away = new Vector3(sign.x - peak.x, 0f, sign.z - peak.z).normalized;
        Place(Kit.Obj("Sign", pickup), sign, 0f);
        // Five metres from the sign on the side away from the peak, at about (-16.46, 1.6, 16.46),
        // so facing the sign from the post also faces the peak.
        Place(Kit.Obj("Post", pickup), sign + away * 5f, 0f);
        GameObject location = Kit.Obj("Peak");
        Place(location, peak, 0f);
        // Unlike the lighthouse, the peak is given no map piece and no quest trigger, and its id
        // is the literal "peak"; discovered within 10.
        Kit.Add<SurvivorMappingLocation>(location, "locationId", "peak", "locationName", "location_peak", "locationDiscoverRadius", 10f,
            "locationRevealRadius", 5f, "sessionTrackerOnReveal", "", "sessionTrackerOnDiscover", "", "questTrackingTriggerOnDiscover", "",
            "questTrackingTriggerOnReveal", "", "revealingItemList", new List<EquipmentItem>(), "discoveringItemList", new List<EquipmentItem>());

        Canvas lens = Kit.Canvas("Lens");
        UIView fade = Kit.View("Fade", lens.transform);
        UIView eyes = Kit.View("Binoculars", lens.transform);
        // The Binoculars view holds only the reticle text; Fade and Binoculars are both views on
        // the Lens canvas.
        Kit.Text("Reticle", eyes.transform, "( + )");
        // Adds the bool parameter whose name the binoculars' surveyEnableAnimationProp repeats;
        // the two strings must match.
        player.GetComponent<MelleLio.Game.Survivor.Animation.SurvivorAnimator>().AnimatorProperties.Add(AnimProperty("SurveyEnable", AnimatorControllerParameterType.Bool));
        // Passing true includes inactive containers, so every tool slot under the right hand gets
        // its own binoculars instance, each sharing the same fade and eyes views.
        foreach (EquipmentSlotObjectContainer container in player.GetComponent<SurvivorCore>().GetRightHand().GetComponentsInChildren<EquipmentSlotObjectContainer>(true))
        {
            GameObject go = Kit.Obj("binoculars", container.gameObject);
            container.SlotObjects.Add(Kit.Add<EquipmentSlotObjectInstance>(go, "equipmentItemDescriptor", GameData.Binoculars));
            // Range 250 covers the peak from the lookout: about 184 m from the sign and 189 m from
            // the post; the obscurance mask 0 includes no layer, and the survey control is the
            // same input the building HUD uses to cancel.
            Kit.Add<MelleLio.Game.Mechanics.Equipables.ItemBinoculars>(go, "surveyRange", 250f, "surveyObscuranceMask", (LayerMask)0, "fadeInView", fade,
                "eyesView", eyes, "controlSurvey", "interaction_item_action_2", "surveyEnableAnimationProp", "SurveyEnable");
        }
    }

    // The HUD's tracked quest line, the quest pings over the world, the skill-point queue, the big notification and the credits.
    private static void BuildQuestHud(Transform hud)
    {
        UIView quest = Kit.View("Quest", hud);
        GameObject data = Panel("Data", quest.transform);
        // The requirements label lives inside the Data panel, whose RectTransform is handed over
        // as the quest data view.
        Kit.Add<UIHUDQuests>(quest.gameObject, "labelTitle", Kit.Text("Title", quest.transform), "labelObjective", Kit.Text("Objective", quest.transform),
            "questDataView", data.GetComponent<RectTransform>(), "labelQuestData", Kit.Text("Requirements", data.transform));

        Canvas pings = Kit.Canvas("QuestPings", hud);
        var pool = new List<RectTransform>();
        // Two ping rects, each with a Distance label, are made up front and handed to the overlay
        // as its pool.
        for (int i = 0; i < 2; i++)
        {
            GameObject ping = Panel("Ping" + i, pings.transform);
            Kit.Text("Distance", ping.transform);
            pool.Add(ping.GetComponent<RectTransform>());
        }
        Kit.Add<QuestPingOverlay>(pings.gameObject, "pingsPool", pool);

        // The queue and the big notification are built only when none is found; FindObjectOfType
        // finds active objects only.
        if (Object.FindObjectOfType<UIHUDNotificationQueue>() == null)
        {
            GameObject template = EngineHost.Prefab("Notice", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<UIView>();
                Kit.Add<UIHUDNotificationInstance>(go, "uiImage", Kit.Obj("Icon", go).AddComponent<Image>(),
                    "uiLabel", Kit.Text("Label", go.transform), "uiCategoryLabel", Kit.Text("Category", go.transform));
            });
            // The queue sits in a Notices panel nested inside a NoticeArea panel on the HUD.
            GameObject queue = Panel("Notices", Panel("NoticeArea", hud).transform);
            // The hud Canvas is read here, so the transform passed in must carry one.
            Kit.Add<UIHUDNotificationQueue>(queue, "notificationTemplate", template, "notificationDuration", 3f, "hudCanvas", hud.GetComponent<Canvas>());
        }
        if (Object.FindObjectOfType<UIHUDNotificationBig>() == null)
        {
            UIView big = Kit.View("BigNotice", hud);
            Kit.Add<UIHUDNotificationBig>(big.gameObject, "notificationDuration", 3f, "uiImage", Kit.Obj("Icon", big.gameObject).AddComponent<Image>(),
                "uiLabel", Kit.Text("Label", big.transform), "uiCategoryLabel", Kit.Text("Category", big.transform),
                "uiControlLabel", Kit.Text("Control", big.transform));
        }

        UIView building = Kit.View("Building", hud);
        UIHUDBuilding controls = Kit.Add<UIHUDBuilding>(building.gameObject, "labelControls", Kit.Text("Controls", building.transform),
            "labelControlsFormat", "build_controls", "inputInteract", "interaction_item_action_1", "inputRotate", "interaction_scroll",
            "inputInteractCancel", "interaction_item_action_2");
        // Copied to a local, so the lambda uses the view as it is now, not whatever the static
        // field holds later.
        UIView character = characterView;
        // Opening the building UI hides the character screen, shows the building view and then
        // sets up its controls; closing only hides the building view, and the character screen is
        // not reshown.
        On("UIGlobals_OnShowBuildingUI", () =>
        {
            character.Hide();
            building.Show();
            controls.OnSetup();
        });
        On("UIGlobals_OnHideBuildingUI", () => building.Hide());

        UIView research = Kit.View("Researching", hud);
        Kit.Add<UITimelapseResearching>(research.gameObject, "uiView", research, "uiTitleLabel", Kit.Text("Title", research.transform),
            "uiProgressLabel", Kit.Text("Progress", research.transform), "uiProgressFill", Kit.Obj("Fill", research.gameObject).AddComponent<Image>());

        UIView credits = Kit.View("Credits", hud);
        UIView entry = Kit.View("Entry", credits.transform);
        entry.gameObject.AddComponent<TextMeshProUGUI>();
        // One credit page of 3 s with a 0.5 fade; the entry view carries the TextMeshProUGUI, and
        // entryImage is a view named Image.
        Kit.Add<Credits>(credits.gameObject, "creditsView", credits, "entryView", entry, "entryImage", Kit.View("Image", credits.transform),
            "entryViewFadeDuration", 0.5f, "creditPages", new List<Credits.CreditsEntry> { new Credits.CreditsEntry { textLocaleId = "credits_thanks", duration = 3f } });
    }

    // The journal: a tab a section (each a book), the page arrows, and the pings of what is new.
    private static void BuildJournal(Transform page)
    {
        GameObject tabs = Panel("Sections", page);
        NotificationPing journalPing = Ping("Ping", page);
        var sections = new List<UIJournal.JournalSection>();
        var sectionPings = new List<NotificationPing>();
        // Stays null until the UIJournal is added at the end; each section gets a lambda reading
        // this local, so a tab click resolves the journal when clicked, not at build time.
        UIJournal journal = null;

        // Crafting: a slot a recipe, the recipes ordered into the slots by what can be seen and their level.
        BookPro craftingBook = Book("Crafting", page, 3);
        NotificationPing craftingPing = Ping("CraftingPing", tabs.transform);
        var slots = new List<UIJournalOrderableTarget>();
        GameObject recipes = Panel("Recipes", craftingBook.transform);
        // Crafts come first, then builds, so with two crafts and one build the recipes fill Slot0
        // and Slot1 from crafts and Slot2 from the build.
        var all = new List<ScriptableObject>(GameData.Crafts.Crafts);
        all.AddRange(GameData.Builds.Builds);
        foreach (ScriptableObject recipe in all)
        {
            // The slot name uses the count before adding, so names run Slot0, Slot1, …; there is
            // one slot per recipe.
            slots.Add(new UIJournalOrderableTarget { parent = Panel("Slot" + slots.Count, craftingBook.transform).transform });
            // Each recipe panel is named after the recipe asset and placed under Recipes, apart
            // from the slots it is ordered into.
            GameObject item = Panel(recipe.name, recipes.transform);
            GameObject requirements = Panel("Requirements", item.transform);
            Kit.Add<UIJournalCraftingItem>(item, "labelTitle", Kit.Text("Title", item.transform), "imagePreview", Kit.Obj("Preview", item).AddComponent<Image>(),
                "buttonCraft", Kit.Button("Craft", item.transform, null, " "), "imageOverlay", Kit.Obj("Overlay", item).AddComponent<Image>(),
                "requirementContainer", requirements, "requirementTemplate", RequirementTemplate(), "recipe", recipe,
                "labelUnknownLocaleId", "journal_unknown", "labelLvlLocaleId", "journal_level", "labelCraftLocaleId", "journal_craft",
                "labelMissingLocaleId", "journal_missing", "labelCraftingLocaleId", "journal_crafting", "overlayImages", new Sprite[0]);
        }
        // Opening the section fires the "journal_crafting" quest trigger, and the crafting ping is
        // the one on the section tabs.
        UIJournalCrafting crafting = Kit.Add<UIJournalCrafting>(craftingBook.gameObject, "onOpenQuestTrigger", "journal_crafting", "ping", craftingPing,
            "orderingTargets", slots);

        BookPro skillsBook = Book("Skills", page, 1);
        foreach (Skill skill in new[] { GameData.SkillCrafting })
        {
            GameObject item = Panel(skill.SkillId, skillsBook.transform);
            Kit.Add<UIJournalSkillsItem>(item, "labelTitle", Kit.Text("Title", item.transform), "labelDescription", Kit.Text("Description", item.transform),
                "labelLevel", Kit.Text("Level", item.transform), "imagePreview", Kit.Obj("Preview", item).AddComponent<Image>(), "skillData", skill,
                "skillLevelLocaleId", "journal_skill_level");
        }
        UIJournalSkills skills = Kit.Add<UIJournalSkills>(skillsBook.gameObject);

        BookPro questsBook = Book("Quests", page, 2);
        // Two quest entries, indexed 0 and 1, each stacking its labels, requirements and track
        // button in a vertical layout.
        for (int i = 0; i < 2; i++)
        {
            GameObject item = Panel("Quest" + i, questsBook.transform);
            GameObject lines = Panel("Lines", item.transform);
            lines.AddComponent<VerticalLayoutGroup>();
            Kit.Add<UIJournalQuestsItem>(item, "labelTitle", Kit.Text("Title", lines.transform), "labelDescription", Kit.Text("Description", lines.transform),
                "labelObjective", Kit.Text("Objectives", lines.transform), "requirementContainer", Panel("Requirements", lines.transform).transform,
                "QuestTrackButton", Kit.Button("Track", lines.transform, null, " "), "questTrackLocaleId", "journal_track",
                "questTrackedLocaleId", "journal_tracked", "index", i, "requirementTemplate", RequirementTemplate());
        }
        UIJournalQuests quests = Kit.Add<UIJournalQuests>(questsBook.gameObject);

        BookPro notesBook = Book("Notes", page, 1);
        // The note refers to the bandage blueprint, the one the cabin's knowledge volume yields.
        GameObject note = Panel("Bandage", notesBook.transform);
        Kit.Add<MelleLio.UI.Character.Journal.Notes.UIJournalNotesItem>(note, "labelTitle", Kit.Text("Title", note.transform),
            "labelDescription", Kit.Text("Text", note.transform), "imageBackground", Kit.Obj("Paper", note).AddComponent<Image>(),
            "imageKey", Kit.Obj("Key", note).AddComponent<Image>(), "imageOverlay", Kit.Obj("Overlay", note).AddComponent<Image>(),
            "itemRef", GameData.BlueprintBandage, "itemContentLocaleId", "note_bandage", "overlayImages", new Sprite[0]);
        var notes = Kit.Add<MelleLio.UI.Character.Journal.Notes.UIJournalNotes>(notesBook.gameObject);

        // Flora: the plants found or learnt about; afflictions: those the survivor has had.
        BookPro floraBook = Book("Flora", page, 1);
        NotificationPing floraPing = Ping("FloraPing", tabs.transform);
        GameObject plant = Panel("Rosehip", floraBook.transform);
        Kit.Add<MelleLio.UI.Character.Journal.Flora.UIJournalFloraItem>(plant, "labelTitle", Kit.Text("Title", plant.transform),
            "imageDescriptionEffect", Kit.Obj("EffectIcon", plant).AddComponent<Image>(), "labelDescriptionEffect", Kit.Text("Effect", plant.transform),
            "imageDescriptionBrew", Kit.Obj("BrewIcon", plant).AddComponent<Image>(), "labelDescriptionBrew", Kit.Text("Brew", plant.transform),
            "imagePreview", Kit.Obj("Preview", plant).AddComponent<Image>(), "imageOverlay", Kit.Obj("Overlay", plant).AddComponent<Image>(),
            "itemRef", GameData.Rosehip, "overlayImages", new Sprite[0], "unrevealedDescription", "flora_unknown", "naDescription", "flora_na",
            "revealedDescriptionEffect", "flora_rosehip", "revealedDescriptionBrewEffect", "flora_na");
        // A single ordering slot, matching the single rosehip entry.
        var flora = Kit.Add<MelleLio.UI.Character.Journal.Flora.UIJournalFlora>(floraBook.gameObject, "ping", floraPing,
            "orderingTargets", new List<UIJournalOrderableTarget> { new UIJournalOrderableTarget { parent = Panel("Slot0", floraBook.transform).transform } });

        BookPro afflictionsBook = Book("Afflictions", page, 1);
        NotificationPing afflictionsPing = Ping("AfflictionsPing", tabs.transform);
        var afflictionSlots = new List<UIJournalOrderableTarget>();
        GameObject afflictionItems = Panel("Entries", afflictionsBook.transform);
        // One entry and one slot per affliction, numbered the same way as the crafting slots.
        foreach (MelleLio.Game.Survivor.Health.Affliction affliction in GameData.Afflictions.Contents)
        {
            afflictionSlots.Add(new UIJournalOrderableTarget { parent = Panel("Slot" + afflictionSlots.Count, afflictionsBook.transform).transform });
            GameObject entry = Panel(affliction.name, afflictionItems.transform);
            Kit.Add<MelleLio.UI.Character.Journal.Afflictions.UIJournalAfflictionsItem>(entry, "labelTitle", Kit.Text("Title", entry.transform),
                "labelDescription", Kit.Text("Description", entry.transform), "imagePreview", Kit.Obj("Preview", entry).AddComponent<Image>(),
                "imageOverlay", Kit.Obj("Overlay", entry).AddComponent<Image>(), "affRef", affliction, "overlayImages", new Sprite[0],
                "localizationEffectsTitle", "journal_effects", "localizationUnknownTitle", "flora_unknown", "localizationNATitle", "flora_na",
                "localizationTreatmentsTitle", "journal_treatments");
        }
        var afflictions = Kit.Add<MelleLio.UI.Character.Journal.Afflictions.UIJournalAfflictions>(afflictionsBook.gameObject, "ping", afflictionsPing,
            "orderingTargets", afflictionSlots);

        // Only crafting, flora and afflictions pass SetupPings as their enter action, the three
        // sections with a ping on the tabs; the others pass null and get none.
        sections.Add(Section("crafting", craftingBook, tabs.transform, () => journal, crafting.PanelInitialize, crafting.SetupPings));
        sections.Add(Section("skills", skillsBook, tabs.transform, () => journal, skills.PanelInitialize, null));
        sections.Add(Section("quests", questsBook, tabs.transform, () => journal, quests.PanelInitialize, null));
        sections.Add(Section("notes", notesBook, tabs.transform, () => journal, notes.PanelInitialize, null));
        sections.Add(Section("flora", floraBook, tabs.transform, () => journal, flora.PanelInitialize, flora.SetupPings));
        sections.Add(Section("afflictions", afflictionsBook, tabs.transform, () => journal, afflictions.PanelInitialize, afflictions.SetupPings));
        // In the same order as the sections that own them: crafting, flora, afflictions.
        sectionPings.AddRange(new[] { craftingPing, floraPing, afflictionsPing });
        // The starting section "crafting" must match the first section's id.
        journal = Kit.Add<UIJournal>(page.gameObject, "ping", journalPing, "pingInstances", sectionPings, "sections", sections,
            "startingSection", "crafting", "navigationLeft", Kit.Button("Left", page, null, "<"), "navigationRight", Kit.Button("Right", page, null, ">"));
        // UnityEvent listeners run in the order added, so each Journal tab click sets up pings
        // before initializing the panel.
        OnTab("Journal", journal.SetupPings);
        OnTab("Journal", journal.PanelInitialize);
    }

    // Each time the character screen opens on that tab, after the tab's page is shown, as the game's UI graph does.
    private static void OnTab(string tab, UnityAction setup)
    {
        // Transform.Find without a slash only searches direct children, so the tab must be a
        // direct child of characterTabs named exactly as given.
        characterTabs.transform.Find(tab).GetComponent<UIButton>().OnClick.Event.AddListener(setup);
    }

    /// <summary>
    /// Builds one journal section and its tab button, labelled by "journal_tab_" plus the id, for
    /// example "journal_tab_flora". Clicking the tab calls ShowSection(id) on the journal the
    /// delegate returns at that moment. onShow always gets the given action, and onJournalEnter
    /// gets onEnter only when it is not null; both events are created here so neither is null.
    /// </summary>
    private static UIJournal.JournalSection Section(string id, BookPro book, Transform tabs, System.Func<UIJournal> journal, UnityAction onShow, UnityAction onEnter)
    {
        Button tab = LabelButton(book.name, tabs, "journal_tab_" + id);
        tab.onClick.AddListener(() => journal().ShowSection(id));
        var section = new UIJournal.JournalSection { sectionId = id, sectionGraphic = book, tabButton = tab, onShow = new UnityEvent(), onJournalEnter = new UnityEvent() };
        section.onShow.AddListener(onShow);
        if (onEnter != null)
        {
            section.onJournalEnter.AddListener(onEnter);
        }
        return section;
    }

    /// <summary>
    /// The book flips from paper 1 to the given paper count, for example 1 to 3 for Crafting, and
    /// gets an AutoFlip beside it.
    /// </summary>
    private static BookPro Book(string name, Transform parent, int papers)
    {
        GameObject go = Panel(name, parent);
        BookPro book = Kit.Add<BookPro>(go, "StartFlippingPaper", 1, "EndFlippingPaper", papers);
        go.AddComponent<AutoFlip>();
        return book;
    }

    /// <summary>
    /// A panel with a Count label, which the ping receives as its text label.
    /// </summary>
    private static NotificationPing Ping(string name, Transform parent)
    {
        GameObject go = Panel(name, parent);
        return Kit.Add<NotificationPing>(go, "textLabel", Kit.Text("Count", go.transform));
    }

    // A line of a requirement list: the item's name and the count.
    private static GameObject RequirementTemplate()
    {
        // Used as the requirement template by every crafting recipe and quest entry, each call
        // making its own prefab.
        return EngineHost.Prefab("Requirement", go =>
        {
            go.AddComponent<RectTransform>();
            Kit.Text("Name", go.transform);
            Kit.Text("Count", go.transform);
        });
    }

    // The map screen: the island's map layer, the locations found, the player's arrow, the pins and their count.
    private static void BuildMapScreen(Transform page)
    {
        GameObject scroll = Panel("Scroll", page);
        scroll.AddComponent<ScrollRect>();
        GameObject maps = Panel("Maps", scroll.transform);
        // Maps and Locations are both 1000 × 1000, so the location layer covers the same area as
        // the map layers inside it.
        maps.GetComponent<RectTransform>().sizeDelta = new Vector2(1000f, 1000f);
        GameObject locations = Panel("Locations", maps.transform);
        locations.GetComponent<RectTransform>().sizeDelta = new Vector2(1000f, 1000f);
        GameObject arrow = Panel("Player", maps.transform);
        arrow.AddComponent<Image>();
        // Each found location shows as a copy of this template: an icon and a name.
        GameObject template = EngineHost.Prefab("Location", go =>
        {
            go.AddComponent<RectTransform>();
            Kit.Obj("Icon", go).AddComponent<Image>();
            Kit.Text("Name", go.transform);
        });
        // The tab ping sits under the Map tab; zoom goes up to 2 at speed 0.1, the island map is
        // the only map with no connections, and opening the map fires the "map_opened" quest
        // trigger.
        UIMap map = Kit.Add<UIMap>(scroll, "tabPing", Ping("Ping", characterTabs.transform.Find("Map")), "zoomSpeed", 0.1f, "zoomMax", 2f,
            "uiMapsContainer", maps.GetComponent<RectTransform>(), "uiImageCompass", Kit.Obj("Compass", page).AddComponent<Image>(),
            "uiPlayerTransform", arrow.GetComponent<RectTransform>(), "pinsUsedText", Kit.Text("Pins", page), "pinsUsedTextFormat", "map_pins",
            "maps", new List<UIMap.MapDescriptor> { new UIMap.MapDescriptor { MapItemReference = GameData.IslandMap,
                MapLayerOutline = Kit.Obj("IslandOutline", maps).AddComponent<Image>(), MapLayerGraphic = Kit.Obj("Island", maps).AddComponent<Image>() } },
            "connections", new List<UIMap.MapConnection>(), "questTriggers", new List<string> { "map_opened" },
            "locationContainer", locations.GetComponent<RectTransform>(), "locationTemplate", template);
        // The setup runs on each Map tab click, while the ping count is refreshed separately, each
        // time the character view starts showing.
        OnTab("Map", map.OnSetup);
        // The Map tab's ping counts the locations found since the map was last opened, shown as the character screen shows.
        characterView.ShowBehavior.OnStart.Event.AddListener(map.SetupPings);
    }
}
