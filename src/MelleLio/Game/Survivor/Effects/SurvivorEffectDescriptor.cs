/*
 * Serializable settings for one survivor effect, edited inside the inspector list of
 * SurvivorEffects. They define what kind of target the effect drives, how often it is rolled, and
 * which stat, affliction, sanity or weather conditions can trigger it. Besides the serialized
 * settings it carries runtime state: a shuffled dialogue queue and the last play time, which
 * SurvivorEffects reads and writes between rolls. Its id is rebuilt from the name whenever the
 * inspector draws it.
 */
using System;
using System.Collections.Generic;
using MelleLio.Engine.Environment;
using MelleLio.Game.Survivor.Health;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Serialization;

namespace MelleLio.Game.Survivor.Effects
{
    [Serializable]
    public class SurvivorEffectDescriptor
    {
        /// <summary>
        /// audioOnly has no target field of its own, so such a descriptor acts only through its
        /// dialogue list.
        /// </summary>
        public enum EffectType
        {
            camera,
            particle,
            postfx,
            audioOnly,
            objectActivation
        }

        [SerializeField]
        [FoldoutGroup("$name")]
        private string name;

        [SerializeField]
        [FoldoutGroup("$name")]
        [OnInspectorGUI(nameof(OnIdInspector))]
        [ReadOnly]
        private string id;

        [SerializeField]
        [FoldoutGroup("$name")]
        private EffectType type;

        [SerializeField]
        [ShowIf(nameof(type), EffectType.particle)]
        [FoldoutGroup("$name")]
        private ParticleSystem targetAsParticle;

        [SerializeField]
        [ShowIf(nameof(type), EffectType.postfx)]
        [FoldoutGroup("$name")]
        private SurvivorEffectPostBase targetAsPost;

        [SerializeField]
        [ShowIf(nameof(type), EffectType.camera)]
        [FoldoutGroup("$name")]
        private SurvivorEffectCameraBase targetAsCamera;

        [SerializeField]
        [ShowIf(nameof(type), EffectType.objectActivation)]
        [FoldoutGroup("$name")]
        private GameObject targetAsObject;

        [SerializeField]
        [FoldoutGroup("$name")]
        private List<DialogueClip> dialoguesList;

        /// <summary>
        /// chance is rolled every cycle and applies only when a stat, affliction, sanity or weather
        /// condition matches. chanceIdling is rolled only while the survivor stays within the
        /// idling distance.
        /// </summary>
        [SerializeField]
        [FoldoutGroup("$name")]
        [Range(0, 1)]
        private float chance;

        [SerializeField]
        [FoldoutGroup("$name")]
        [Range(0, 1)]
        private float chanceIdling;

        /// <summary>
        /// Seconds that must pass after a play, measured with Time.time, before the effect may play
        /// again.
        /// </summary>
        [SerializeField]
        [FoldoutGroup("$name")]
        private float cooldownDuration;

        [SerializeField]
        [FoldoutGroup("$name")]
        private bool exteriorsOnly;

        [SerializeField]
        [FoldoutGroup("$name")]
        private bool isStatTied;

        [SerializeField]
        [ShowIf(nameof(isStatTied), true)]
        [Indent]
        [FoldoutGroup("$name")]
        private Stat targetStat;

        /// <summary>
        /// The lower bound is inclusive and the upper bound exclusive, within the slider's 0 to 1
        /// range; both are compared with the stat's CurrentValue.
        /// </summary>
        [SerializeField]
        [ShowIf(nameof(isStatTied), true)]
        [Indent]
        [FoldoutGroup("$name")]
        [MinMaxSlider(0, 1, true)]
        private Vector2 statRange;

        [SerializeField]
        [FoldoutGroup("$name")]
        private bool isAfflictionTied;

        [SerializeField]
        [ShowIf(nameof(isAfflictionTied), true)]
        [Indent]
        [FoldoutGroup("$name")]
        private List<Affliction> targetAffliction;

        [SerializeField]
        [FoldoutGroup("$name")]
        private bool isSanityTied;

        [SerializeField]
        [ShowIf(nameof(isSanityTied), true)]
        [Indent]
        [FoldoutGroup("$name")]
        [MinMaxSlider(0, 1, true)]
        private Vector2 sanityRange;

        /// <summary>
        /// Base cycle length in whole seconds; each periodic cycle adds a small random extra. The
        /// camera and post effects run for this many seconds when triggered by id.
        /// </summary>
        [SerializeField]
        [FoldoutGroup("$name")]
        private int duration = 1;

        [SerializeField]
        [FoldoutGroup("$name")]
        private bool isWeatherTied;

        [SerializeField]
        [ShowIf(nameof(isWeatherTied), true)]
        [Indent]
        [FoldoutGroup("$name")]
        private EnvironmentWeatherConditionProfile targetCondition;

        public string Name => name;
        public string Id => id;
        public EffectType Type => type;

        public ParticleSystem TargetAsParticle => targetAsParticle;

        public SurvivorEffectPostBase TargetAsPost => targetAsPost;
        public SurvivorEffectCameraBase TargetAsCamera => targetAsCamera;

        public int Duration => duration;
        public float Chance => chance;
        public float ChanceIdling => chanceIdling;
        public bool IsStatTied => isStatTied;
        public Stat TargetStat => targetStat;
        public bool IsAfflictionTied => isAfflictionTied;
        public List<Affliction> TargetAffliction => targetAffliction;
        public bool IsWeatherTied => isWeatherTied;
        public EnvironmentWeatherConditionProfile TargetWeather => targetCondition;

        public List<DialogueClip> DialoguesList
        {
            get => dialoguesList;
            set => dialoguesList = value;
        }

        /// <summary>
        /// Null until the first periodic dialogue plays. Once it empties, it is refilled as a
        /// shuffled copy of DialoguesList, so every clip plays once before any repeats.
        /// </summary>
        public List<DialogueClip> DialoguesQueue { get; set; } = null;
        /// <summary>
        /// Starts far in the past so the first cooldown check passes: at Time.time 3, 3 - (-99990)
        /// = 99993, which exceeds any ordinary cooldown.
        /// </summary>
        public float TimeSinceLastPlay { get; set; } = -99990;

        public bool IsSanityTied
        {
            get => isSanityTied;
            set => isSanityTied = value;
        }

        public Vector2 SanityRange
        {
            get => sanityRange;
            set => sanityRange = value;
        }

        public GameObject TargetAsObject
        {
            get => targetAsObject;
            set => targetAsObject = value;
        }

        public Vector2 StatRange
        {
            get => statRange;
            set => statRange = value;
        }

        public float CooldownDuration
        {
            get => cooldownDuration;
            set => cooldownDuration = value;
        }

        public bool ExteriorsOnly
        {
            get => exteriorsOnly;
            set => exteriorsOnly = value;
        }

        /// <summary>
        /// Rebuilds the id on every inspector draw. For example, "Cold - Shiver" loses its dash to
        /// become "Cold  Shiver", the double space collapses to one, spaces become underscores and
        /// the text is lowercased, giving "eff_cold_shiver".
        /// </summary>
        private void OnIdInspector()
        {
            id =
                $"eff_{name.Replace("-", "").Replace("  ", " ").Replace(' ', '_').ToLower()}";
        }
    }
}
