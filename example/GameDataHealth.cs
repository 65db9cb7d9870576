/*
 * Builds the health area's data in CreateHealthPart, in dependency order: stamina first, then the
 * afflictions, then the actions that name them, then the energy and warmth states that name those
 * actions. Hypothermia is made before HypothermiaRisk, which holds it as its final affliction, and
 * Frostbite is made before FrostbiteRisk is pointed at it. The HypothermiaTreatment string links
 * the toggled treatment of the risk and of hypothermia with the hot spring's treatment modifier.
 * The Ailment, State, Toggled, Timed, Modifier, HealthAction and Line helpers start each object
 * from fixed defaults before the caller's own fields are applied.
 */
using System.Collections.Generic;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using Action = MelleLio.Game.Survivor.Health.Action;
using Effect = MelleLio.Game.Survivor.Health.ActionModifier.ActionEffectType;
using TimeType = MelleLio.Game.Survivor.Health.AfflictionTreatment.TreatmentTimeType;

// Health's data: the stamina stat, the states of energy and warmth with their modifiers and actions, hypothermia (its risk
// caught in the cold, grown into the affliction, treated by a hot spring's toggle, a hot meal or hours inside), frostbite as its risk's
// end, the actions of the island's volumes, the survivor's voice lines and the strings the health screens show.
public static partial class GameData
{
    /// <summary>
    /// Used both as a treatment id and as an action's treatment target; changing the value in one
    /// place but not the other breaks the link between the spring and the two hypothermia
    /// treatments.
    /// </summary>
    public const string HypothermiaTreatment = "risk_hypothermia_treatment";

    public static Stat Stamina { get; private set; }
    public static Affliction Hypothermia { get; private set; }
    public static Affliction HypothermiaRisk { get; private set; }
    public static Affliction Frostbite { get; private set; }
    public static Action ActChill { get; private set; }
    public static Action ActSpring { get; private set; }
    public static Action ActFumes { get; private set; }
    public static Action ActFall { get; private set; }
    public static Action ActOverweight { get; private set; }
    public static DialogueClip LineCold { get; private set; }
    public static DialogueClip LineVoices { get; private set; }

    static partial void CreateHealthPart()
    {
        Stamina = Stat("stamina", 1f, 0.5f);
        // Stamina is made first because the tired bundle below holds a modifier on it.
        Stats.Contents.Add(Stamina);
        // Counted by health when the survivor dies with alcohol poisoning.
        SessionStats.TrackedStatsList.Add(SessionStat("health_afflictions_triggered_alcoholpoisoning_died"));

        // Hypothermia drains Health through a passive addGain of -0.3. Its three treatments each
        // carry a percentToTreat: 0.25 for the shared toggle, 0.1 for one hour spent inside, and
        // 0.5 for one Beans item. Beans must already exist when this runs.
        Hypothermia = Ailment("hypothermia", Affliction.afflictionType.afflictionPassive, "statModifiers", new List<StatModifier> { Modifier(Health, true, "addGain", -0.3f) },
            "treatment", new List<AfflictionTreatment> { Toggled(HypothermiaTreatment, 0.25f), Timed("hypothermia_inside", TimeType.insideHours, 0.1f),
            Kit.Set(new AfflictionTreatment(), "treatmentId", "hypothermia_food", "treatmentSimpleItemNeeded", new EquipmentItemStack(Beans, 1), "percentToTreat", 0.5f) });
        // The risk rises by 0.3 an hour and is enforced at a percent threshold of 1 with an 8-hour
        // timeout, with Hypothermia as its final affliction. If the level climbs evenly from zero
        // (0.3, 0.6, 0.9, 1.2), it crosses 1 in the fourth hour.
        HypothermiaRisk = Ailment("risk_hypothermia", Affliction.afflictionType.risk, "riskLevelIncreaseHourly", 0.3f, "riskEnforceKind", Affliction.RiskEnforceType.percentTreshold,
            "riskEnforcePercent", 1f, "riskEnforcePercentTimeoutHours", 8, "finalAffliction", Hypothermia, "treatment", new List<AfflictionTreatment> { Toggled(HypothermiaTreatment, 0.25f) });
        // Frostbite's single treatment is a full (1.0) toggle under its own id, separate from the
        // hypothermia toggle.
        Frostbite = Ailment("frostbite", Affliction.afflictionType.afflictionPassive, "statModifiers", new List<StatModifier> { Modifier(Health, true, "addGain", -0.1f) },
            "treatment", new List<AfflictionTreatment> { Toggled("risk_frostbite_risk_treatment_1", 1f) });
        // FrostbiteRisk is changed here, not created, so it must already exist; it gets Frostbite
        // as its final affliction and riskEnforceHours 4.
        Kit.Set(FrostbiteRisk, "finalAffliction", Frostbite, "riskEnforceHours", 4);
        // The risk is listed before the affliction it grows into.
        Afflictions.Contents.AddRange(new[] { HypothermiaRisk, Hypothermia, Frostbite });

        // The cold's chill (a hypothermia risk), the hot spring (warmth, health, hypothermia's toggle), the vent's fumes (energy).
        ActChill = HealthAction("act_chill", Modifier(Effect.AfflictionRisk, "riskTarget", HypothermiaRisk, "riskValue", 0.1f));
        // The third modifier names the treatment by string, and HypothermiaTreatment is the same
        // id as the toggled treatments of both the risk and hypothermia.
        ActSpring = HealthAction("act_spring", Modifier(Effect.Stat, "statTarget", Warmth, "statModifierValue", 0.05f),
            Modifier(Effect.Stat, "statTarget", Health, "statModifierValue", 0.02f), Modifier(Effect.Treatment, "treatmentTarget", HypothermiaTreatment));
        ActFumes = HealthAction("act_fumes", Modifier(Effect.Stat, "statTarget", Energy, "statModifierValue", -0.1f));
        // A fall from higher than two metres: condition lost for each metre more.
        ActFall = HealthAction("act_fall", Modifier(Effect.Stat, "statTarget", Health, "statModifierValue", -0.1f));
        // Each hour over the weight limit tires the survivor.
        ActOverweight = HealthAction("act_overweight", Modifier(Effect.Stat, "statTarget", Energy, "statModifierValue", -0.05f));
        // All five actions join Actions, the database that Ailment gives every affliction as its
        // actionsDatabase.
        Actions.Contents.AddRange(new[] { ActChill, ActSpring, ActFumes, ActFall, ActOverweight });

        // Energy: rested, or tired (stamina capped at half, hunger lost faster). Warmth: warm, chilly (the chill each hour), freezing.
        var tired = Kit.Data<StatModifierBundle>("mods_tired", "bundleId", "mods_tired", "bundleContents", new List<StatModifier>
        {
            Modifier(Stamina, true, "addMaxCap", -0.5f), Modifier(Hunger, true, "addLossMultiplier", 0.5f),
        });
        // A bundle of one modifier, which adds 1 to Energy's loss multiplier while the freezing
        // state holds.
        var freezing = Kit.Data<StatModifierBundle>("mods_freezing", "bundleId", "mods_freezing", "bundleContents", new List<StatModifier>
        {
            Modifier(Energy, true, "addLossMultiplier", 1f),
        });
        // Energy has two ranges: 0–0.3 is tired (with its bundle) and 0.3–1 is rested (no bundle).
        // Neighbouring ranges share their edge value, here 0.3.
        Kit.Set(Energy, "states", new List<StatState> { State("energy_tired", 0f, 0.3f, tired), State("energy_rested", 0.3f, 1f, null) });
        // Warmth has three ranges: 0–0.5, 0.5–0.9 and 0.9–1. A value of 0.6 falls in chilly, which
        // runs ActChill on activation and every hour; freezing runs it only on activation but
        // carries the freezing bundle.
        Kit.Set(Warmth, "states", new List<StatState>
        {
            State("warmth_freezing", 0f, 0.5f, freezing, "actionsOnActivate", new List<Action> { ActChill }),
            State("warmth_chilly", 0.5f, 0.9f, null, "actionsOnActivate", new List<Action> { ActChill }, "actionsOnUpdateHour", new List<Action> { ActChill }),
            State("warmth_warm", 0.9f, 1f, null),
        });

        // Each Line call builds a clip whose id and single subtitle line use the same string, so
        // voice_cold and voice_voices need rows in the table below.
        LineCold = Line("voice_cold");
        LineVoices = Line("voice_voices");

        AddStringTable("health", new string[,]
        {
            { "stat_health", "Condition", "Zustand" },
            { "stat_energy", "Energy", "Energie" },
            { "stat_warmth", "Warmth", "Wärme" },
            { "stat_hunger", "Calories", "Kalorien" },
            { "stat_thirst", "Hydration", "Flüssigkeit" },
            { "stat_stamina", "Stamina", "Ausdauer" },
            { "affliction_risk_frostbite", "Frostbite risk", "Erfrierungsgefahr" },
            { "affliction_frostbite", "Frostbite", "Erfrierung" },
            { "affliction_risk_hypothermia", "Hypothermia risk", "Unterkühlungsgefahr" },
            { "affliction_hypothermia", "Hypothermia", "Unterkühlung" },
            { "ui_hud_affliction_triggered", "Contracted", "Zugezogen" },
            { "ui_hud_affliction_cured", "Cured", "Geheilt" },
            { "ui_death_title", "You did not survive", "Du hast nicht überlebt" },
            { "ui_death_load", "Load", "Laden" },
            { "ui_death_checkpoint", "Last checkpoint", "Letzter Kontrollpunkt" },
            { "ui_death_quit", "Quit to main menu", "Zum Hauptmenü" },
            { "voice_cold", "I can't feel my fingers.", "Ich spüre meine Finger nicht mehr." },
            { "voice_voices", "Who's there?", "Wer ist da?" },
        });
    }

    /// <summary>
    /// Every affliction starts from the same defaults: the id stored in id, the Actions database,
    /// the PropAfflictions difficulty toggle, empty lists and empty session stat names. Its UI name
    /// is "affliction_" plus the id, so risk_hypothermia gives affliction_risk_hypothermia, which
    /// has a row in the table above. The caller's pairs are applied last, so a list such as
    /// treatment replaces its empty default.
    /// </summary>
    private static Affliction Ailment(string id, Affliction.afflictionType kind, params object[] fieldsAndValues)
    {
        Affliction affliction = Kit.Data<Affliction>(id, "id", id, "kind", kind, "actionsDatabase", Actions, "difficultyToggle", PropAfflictions,
            "uiNameStringLocaleId", "affliction_" + id, "triggerBlockingAffliction", new List<Affliction>(), "treatment", new List<AfflictionTreatment>(),
            "statModifiers", new List<StatModifier>(), "riskDiscardAfflictions", new List<Affliction>(), "equipmentImmunityList", new List<Affliction.EquipmentImmunity>(),
            "sessionManagerStatOnEnable", "", "sessionManagerStatOnCure", "");
        return Kit.Set(affliction, fieldsAndValues);
    }

    /// <summary>
    /// Builds a toggled treatment. For example, Toggled(HypothermiaTreatment, 0.25f) gives the id
    /// risk_hypothermia_treatment, kind toggled and percentToTreat 0.25.
    /// </summary>
    private static AfflictionTreatment Toggled(string id, float percent)
    {
        return Kit.Set(new AfflictionTreatment(), "treatmentId", id, "treatmentKind", AfflictionTreatment.TreatmentType.toggled, "percentToTreat", percent);
    }

    /// <summary>
    /// Builds a timed treatment that always needs 1 hour of the given time type; callers choose
    /// only the id, the time type and the percent.
    /// </summary>
    private static AfflictionTreatment Timed(string id, TimeType kind, float percent)
    {
        return Kit.Set(new AfflictionTreatment(), "treatmentId", id, "treatmentKind", AfflictionTreatment.TreatmentType.timed, "treatmentTimedType", kind,
            "treatmentTimedHoursNeeded", 1, "percentToTreat", percent);
    }

    // A stat modifier; passive ones change a stat's caps, gain (per hour) and multipliers while their state or affliction lasts.
    private static StatModifier Modifier(Stat target, bool passive, string field, float value)
    {
        // The id joins target.Id, an underscore and the field name. The field argument is itself a
        // field name, so value goes into whichever field it names. The bool chooses between
        // Passive and Active, and the update type is always onHour.
        return Kit.Data<StatModifier>(target.Id + "_" + field, "targetStatReference", target, field, value,
            "behaviourType", passive ? StatModifier.modifierBehaviourType.Passive : StatModifier.modifierBehaviourType.Active,
            "updateType", StatModifier.modifierUpdateType.onHour);
    }

    /// <summary>
    /// This overload is chosen by its first argument: an Effect type builds an action modifier,
    /// while a Stat with a bool builds the stat modifier above.
    /// </summary>
    private static ActionModifier Modifier(Effect type, params object[] fieldsAndValues) => Kit.Set(new ActionModifier(type), fieldsAndValues);

    private static Action HealthAction(string id, params ActionModifier[] effects)
    {
        // The action's effects are a list copy of the params array; calling with no effects gives
        // an empty list.
        return Kit.Data<Action>(id, "id", id, "actionEffects", new List<ActionModifier>(effects));
    }

    private static StatState State(string id, float min, float max, StatModifierBundle modifiers, params object[] fieldsAndValues)
    {
        // Every state starts with the given range and bundle (null for none) and three empty
        // action lists. The caller's pairs are applied last and replace those lists, as the warmth
        // states do with the ActChill lists.
        StatState state = Kit.Data<StatState>(id, "id", id, "rangeMin", min, "rangeMax", max, "statModifierBundle", modifiers,
            "actionsOnActivate", new List<Action>(), "actionsOnUpdateHour", new List<Action>(), "actionsOnDeactivate", new List<Action>());
        return Kit.Set(state, fieldsAndValues);
    }

    private static DialogueClip Line(string stringId)
    {
        return Kit.Data<DialogueClip>(stringId, "subtitleLines", new List<DialogueLine> { new DialogueLine { stringLocaleId = stringId } });
    }
}
