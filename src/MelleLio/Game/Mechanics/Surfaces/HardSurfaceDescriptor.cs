/*
 * Holds per-surface settings as ScriptableObject assets. HardSurfaceDescriptor carries walk and
 * run footstep clips, melee and projectile hit particles and sounds, a penetration flag, slipping
 * chance, snow flag and a name. HardSurfaceDescriptorBundle groups descriptors together with one
 * fallback for generic surfaces and one for flesh. Both only expose serialized values; choosing a
 * descriptor for a hit point is left to their users.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Serialization;
using Sirenix.OdinInspector;

namespace MelleLio.Game.Mechanics.Surfaces
{
    public class HardSurfaceDescriptor : ScriptableObject
    {
        [Header("Character audio settings")]
        [SerializeField] private List<AudioClip> footstepsClips;
        [SerializeField] private List<AudioClip> runstepClips;

        [Header("Melee settings")]
        [SerializeField] [Required] private GameObject meleeHitParticle;
        [SerializeField] [Required] private AudioClip meleeHitAudioclip;

        [Header("Projectile settings")]
        [SerializeField] [Required] private GameObject projectileHitParticle;
        [SerializeField] [Required] private AudioClip projectileHitAudioclip;
        [SerializeField] private bool projectilePenetration = false;

        [Header("Slipping settings")]
        [SerializeField] [Range(0, 1)] private float slippingChance = 0;
        [SerializeField] private bool mobilityIsSnow;

        /// <summary>
        /// The Odin inspector calls the OnNameValueChanged member each time this name is edited.
        /// </summary>
        [SerializeField] [OnValueChanged("OnNameValueChanged", false)] private string surfaceName = "";


        public string SurfaceName{ get { return surfaceName; } }

        public List<AudioClip> FootstepsClips { get => footstepsClips; }
        public List<AudioClip> RunstepClips { get => runstepClips; }
        public GameObject MeleeHitParticle { get => meleeHitParticle; }
        public AudioClip MeleeHitAudioclip { get => meleeHitAudioclip; }
        public GameObject ProjectileHitParticle { get => projectileHitParticle; }
        public AudioClip ProjectileHitAudioclip { get => projectileHitAudioclip; }
        public bool ProjectilePenetration { get => projectilePenetration; }

        public float SlippingChance { get => slippingChance; }
        public bool MobilityIsSnow { get => mobilityIsSnow; }
    }

    /// <summary>
    /// Adds a menu entry for creating the bundle asset, named HardSurfaceDatabase.asset by default.
    /// </summary>
    [CreateAssetMenu(fileName = "HardSurfaceDatabase.asset", menuName = "MelleLio/World/HardSurface Database", order = 32)]
    public class HardSurfaceDescriptorBundle : ScriptableObject
    {
        [SerializeField]
        [InlineEditor(InlineEditorModes.GUIOnly, InlineEditorObjectFieldModes.Boxed)]
        [PropertyOrder(0)]
        [FormerlySerializedAs("fallbackDescriptor")]
        private HardSurfaceDescriptor fallbackSurfaceDescriptor;

        [SerializeField]
        [InlineEditor(InlineEditorModes.GUIOnly, InlineEditorObjectFieldModes.Boxed)]
        [PropertyOrder(1)]
        private HardSurfaceDescriptor fallbackFleshDescriptor;

        [SerializeField]
        [PropertyOrder(2)]
        [ListDrawerSettings(HideAddButton = true, CustomRemoveElementFunction = "RemoveDescriptor")]
        [InlineEditor(InlineEditorModes.GUIOnly, InlineEditorObjectFieldModes.Boxed)]
        private List<HardSurfaceDescriptor> hardSurfaceDescriptors;

        public List<HardSurfaceDescriptor> HardSurfaceDescriptors { get => hardSurfaceDescriptors; }
    }
}
