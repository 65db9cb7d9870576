using System.Collections.Generic;
using MelleLio.Game.Environment;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Doors;
using MelleLio.Game.Mechanics.Loot;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Animation;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Journal;
using MelleLio.Game.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Parts of the game that no other part placed, where the game's scenes hold them. On the player: the first-person materials mapper,
// the head discard, the body's IK with a look target, the journal of collectibles and the stances. The snowfall around the player with
// a volume in the shelter that discards it. A boathouse west of the shelter: a sliding door, a fuel drum with its world canvas, a
// spinning weather vane, a wall to build with its panel, and a hallucination a blow dispels. In the character screen's inventory page:
// a loadout list to drop or equip from (its scroll back at the top when the page shows) and the afflictions with their cure buttons.
// In the systems: the loot manager and the binary save manager with a dependency registered on it.
public static partial class Gameplay
{
    public const string AnimStance = "Stance";
    public const string AnimStanceDefault = "StanceDefault";
    public const string AnimSlide = "Open";

    static partial void BuildPlacedPart(GameObject systems, GameObject player)
    {
        BuildPlayerPlaced(player);
        BuildBoathouse();
        BuildLoadout(characterView.transform.Find("Inventory"));
        Kit.Add<LootManager>(systems);
        Kit.Add<SaveGameManager>(systems);
        Kit.Add<SaveDependencyBehaviour>(systems);
    }

    private static void BuildPlayerPlaced(GameObject player)
    {
        SurvivorCore core = player.GetComponent<SurvivorCore>();
        Transform eyes = core.CameraInstance.transform;
        Kit.Add<SurvivorMaterialsMapper>(player, "firstPersonContainer", eyes, "shaderRemapPairs", new List<SurvivorMaterialsMapper.ShaderRemapPair>());
        Kit.Add<HeadDiscard>(core.CameraContainerInstance.gameObject, "radius", 0.3f);
        GameObject lookAt = Kit.Obj("LookTarget", eyes);
        lookAt.transform.localPosition = new Vector3(0f, 0f, 2f);
        Kit.Add<AnimatorIk>(player, "handRight", core.GetRightHand(), "handLeft", core.GetLeftHand(), "headTarget", Kit.Add<AnimatorIkTarget>(lookAt));
        Kit.Add<SurvivorJournal>(player, "collectibles", GameData.Collectibles);

        // Stances: rested or tired by the energy's state (tired the more severe); breath a custom effect, shivering below a third of warmth.
        var energyStates = (List<StatState>)Kit.Get(GameData.Energy, "states");
        var breath = Kit.Set(new SurvivorStancesVFX(), "vfxTargetType", SurvivorStancesVFX.TargetType.Custom, "vfxId", "breath",
            "vfxResult", Kit.Obj("Breath", eyes).AddComponent<ParticleSystem>());
        var shiver = Kit.Set(new SurvivorStancesVFX(), "vfxTargetType", SurvivorStancesVFX.TargetType.Stat, "vfxId", "shiver",
            "vfxTargetStat", GameData.Warmth, "vfxTargetStatTreshold", 0.3f, "vfxResult", Kit.Obj("Shiver", eyes).AddComponent<ParticleSystem>());
        Kit.Add<SurvivorStances>(player, "survivorStancesStatesAnimator", player.GetComponent<Animator>(),
            "survivorAnimatorStanceTrigger", AnimStance, "survivorAnimatorDefaultTrigger", AnimStanceDefault,
            "survivorStancesStates", new List<SurvivorStancesState>
            {
                Stance(energyStates.Find(x => x.Id == "energy_rested"), 1, 0), Stance(energyStates.Find(x => x.Id == "energy_tired"), 2, 1),
            },
            "survivorStancesVFXes", new List<SurvivorStancesVFX> { breath, shiver });

        // The weather's particles fall around the player; inside the shelter a volume discards them.
        GameObject snowfall = Kit.Obj("Snowfall", player);
        snowfall.AddComponent<ParticleSystem>();
        snowfall.AddComponent<WeatherParticle>();
        GameObject discard = Kit.Obj("SnowDiscard", waterEntity.transform.parent.Find("Shelter"));
        discard.transform.localScale = new Vector3(3f, 2.5f, 3f);
        discard.AddComponent<ParticleDiscarder>();
    }

    private static SurvivorStancesState Stance(StatState state, int animation, int severity)
    {
        return new SurvivorStancesState { stateTargetType = SurvivorStancesState.TargetType.Stat, targetStat = GameData.Energy, targetStatState = state,
            animationId = animation, animationSeverity = severity };
    }

    private static void BuildBoathouse()
    {
        GameObject boathouse = Kit.Obj("Boathouse");
        Place(boathouse, new Vector3(-50f, 0f, 0f), 0f);

        // The sliding door: its panel's animator slides it open and shut, as the door's events set it.
        GameObject door = Interactable("Door", boathouse, new Vector3(-50f, 0f, 0f), new Vector3(2f, 2.5f, 0.2f), "entity_boathouse_door", "entity_open");
        Animator slide = Kit.Obj("Panel", door).AddComponent<Animator>();
        var opened = new UnityEvent();
        opened.AddListener(() => slide.SetBool(AnimSlide, true));
        var closed = new UnityEvent();
        closed.AddListener(() => slide.SetBool(AnimSlide, false));
        Kit.Add<SlidingDoor>(door, "targetMesh", slide.gameObject, "lockedDialogues", new List<DialogueClip>(), "onOpenEvent", opened, "onCloseEvent", closed,
            "interactionUseCharacterPause", false);
        Trigger(door);

        // A fuel drum: its oil is set at the start of the game; its world canvas shows what it is shown.
        GameObject drum = Interactable("FuelDrum", boathouse, new Vector3(-47f, 0f, 0f), new Vector3(0.6f, 0.9f, 0.6f), "entity_fuel_drum", "entity_use");
        drum.GetComponent<InteractionEntity>().IsInteractable = false;
        Kit.Add<FuelSource>(drum, "fuelItemSub", GameData.LampOil, "minFuelItemSub", 2, "maxFuelItemSub", 10, "interactionUseCharacterPause", false);
        Canvas label = Kit.Canvas("Canvas", drum.transform);
        label.transform.localPosition = new Vector3(0f, 1.2f, 0f);
        label.enabled = false;
        Kit.Add<InteractableCanvas>(label.gameObject, "titleText", Kit.Text("Title", label.transform), "actionText", Kit.Text("Action", label.transform));

        GameObject vane = Kit.Obj("Vane", boathouse);
        vane.transform.localPosition = new Vector3(0f, 3f, 0f);
        Kit.Add<PelroTor.rotate>(vane, "speed", 2f);

        // A wall to build: its panel, up while the player is within five metres, lists what it takes; a pressed item greys out.
        GameObject site = Kit.Obj("Site", boathouse);
        site.transform.localPosition = new Vector3(0f, 0f, 10f);
        Canvas canvas = Kit.Canvas("Canvas", site.transform);
        canvas.transform.localPosition = new Vector3(0f, 1.5f, 0f);
        canvas.enabled = false;
        GameObject panel = Panel("Panel", canvas.transform);
        Button sticks = Kit.Button("Sticks", panel.transform);
        TextMeshProUGUI name = Label("Name", sticks.transform, "item_fuel_sticks");
        TextMeshProUGUI count = Kit.Text("Count", sticks.transform, "0/4");
        BuildingItemButton item = Kit.Add<BuildingItemButton>(sticks.gameObject, "itemID", GameData.Items.Items.IndexOf(GameData.Sticks), "nameText", name, "countText", count);
        sticks.onClick.AddListener(item.OnClick);
        Kit.Add<BuildingPartPanel>(panel, "Title", Label("Title", panel.transform, "build_wall"), "Images", new List<Image> { sticks.GetComponent<Image>() },
            "Texts", new List<TextMeshProUGUI> { name, count });

        GameObject hallucination = Kit.Obj("Hallucination", boathouse);
        hallucination.transform.localPosition = new Vector3(0f, 0f, -10f);
        Kit.Add<BoxCollider>(hallucination, "size", new Vector3(1f, 1.8f, 1f), "center", new Vector3(0f, 0.9f, 0f));
        hallucination.AddComponent<HallucinationsActor>();
    }

    // The inventory page's loadout: a row a carried item, the selected row showing its drop, drop-all and equip buttons (to the second
    // hand slot); its scroll view goes back to the top as the page shows. Below it, the afflictions, each with its cure button.
    private static void BuildLoadout(Transform page)
    {
        GameObject loadout = Panel("Loadout", page);
        GameObject content = Panel("Content", loadout.transform);
        Scrollbar bar = Kit.Obj("Scrollbar", loadout).AddComponent<Scrollbar>();
        Kit.Add<UIScrollView>(loadout, "content", content.GetComponent<RectTransform>(), "verticalScrollbar", bar);
        LoadOutItemSelector selector = loadout.AddComponent<LoadOutItemSelector>();
        var rows = new List<SelectorItemButton>();
        foreach (var item in new[] { GameData.Knife, GameData.Beans })
        {
            Button button = Kit.Button(item.Id, content.transform);
            button.GetComponent<RectTransform>().sizeDelta = new Vector2(300f, 40f);
            SelectorItemButton row = Kit.Add<SelectorItemButton>(button.gameObject, "itemID", item.Id, "itemIdx", rows.Count, "selector", selector,
                "icon", Kit.Obj("Icon", button.gameObject).AddComponent<Image>(), "nameText", Label("Name", button.transform, "item_" + item.Id),
                "countText", Kit.Text("Count", button.transform), "descText", Kit.Text("Description", button.transform),
                "dropButton", LabelButton("Drop", button.transform, "ui_loadout_drop"), "dropAllButton", LabelButton("DropAll", button.transform, "ui_loadout_drop_all"),
                "equipButton", LabelButton("Equip", button.transform, "ui_loadout_equip"), "previous", rows.Count > 0 ? rows[rows.Count - 1].GetComponent<RectTransform>() : null,
                "padding", 4f);
            button.onClick.AddListener(row.OnClick);
            row.dropButton.onClick.AddListener(row.OnDrop);
            row.dropAllButton.onClick.AddListener(row.OnDropAll);
            row.equipButton.onClick.AddListener(row.OnEquip);
            foreach (Component hidden in new Component[] { row.dropButton, row.dropAllButton, row.equipButton, row.descText })
            {
                hidden.gameObject.SetActive(false);
            }
            rows.Add(row);
        }
        Kit.Set(selector, "itemButtons", rows, "equipmentSlotId", "slot_tool_2");

        GameObject afflictions = Panel("Afflictions", page);
        RectTransform previous = null;
        foreach (Affliction affliction in new[] { GameData.FrostbiteRisk, GameData.Hypothermia })
        {
            GameObject row = Panel(affliction.name, afflictions.transform);
            row.GetComponent<RectTransform>().sizeDelta = new Vector2(300f, 60f);
            AfflictionItem item = Kit.Add<AfflictionItem>(row, "titleText", Label("Title", row.transform, affliction.UiNameStringLocaleId),
                "descriptionText", Kit.Text("Description", row.transform), "titleImage", Kit.Obj("Image", row).AddComponent<Image>(),
                "cureButton", LabelButton("Cure", row.transform, "ui_affliction_cure"), "afflictionID", GameData.Afflictions.Contents.IndexOf(affliction),
                "previous", previous, "padding", 8f);
            item.cureButton.onClick.AddListener(item.Cure);
            previous = row.GetComponent<RectTransform>();
        }
    }
}
