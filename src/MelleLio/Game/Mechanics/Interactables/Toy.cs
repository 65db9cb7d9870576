/*
 * Plays the toy's optional sound, particles, animation and wellbeing effect when used, then
 * disables interaction for a cooldown counted in game minutes. Each minute tick increments
 * MinutesSinceInteracted and re-enables the entity once the counter exceeds CooldownMinutes.
 */
using MelleLio.Audio;
using Sirenix.OdinInspector;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Health;
using MelleLio.Engine.Environment;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Interactables
{
    [HideMonoScript]
    public class Toy : InteractionLogic, IEnvironmentTimeListener
    {
        [Title("Effects settings")]
        [SerializeField]
        private AudioClip onInteractAudio;
        [SerializeField]
        private ParticleSystem onInteractParticles;
        [SerializeField]
        private string onInteractAnimation;

        [Space]
        [SerializeField]
        private WellbeingAction onInteractWellbeingEffect;
        /// <summary>
        /// Example: with 5, using the toy resets the counter to 0, and it becomes usable on the
        /// sixth tick, when the counter reaches 6 &gt; 5.
        /// </summary>
        [SerializeField]
        private int cooldownMinutes;

        #region Properties
        public AudioClip OnInteractAudio
        {
            get { return onInteractAudio; }
        }

        public ParticleSystem OnInteractParticles
        {
            get { return onInteractParticles; }
        }

        public WellbeingAction OnInteractWellbeingEffect
        {
            get { return onInteractWellbeingEffect; }
        }

        public int CooldownMinutes
        {
            get { return cooldownMinutes; }
        }
        #endregion

        /// <summary>
        /// Keeps counting after the cooldown ends and is reset to 0 only by Interaction.
        /// </summary>
        public int MinutesSinceInteracted { get; set; }

        public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            base.Initialize(survivorCoreInstance, null);

            Interaction();
        }

        public void Interaction()
        {
            if (OnInteractAudio)
            {
                // Plays at the toy's position at the environment mixer volume.
                AudioSource.PlayClipAtPoint(OnInteractAudio, this.transform.position, AudioManager.GetMixerVolumeFor(AudioManager.PropertyEnvironment));
            }

            if (OnInteractParticles)
            {
                OnInteractParticles.Play();
            }

            // An empty name skips the animation; any other name requires an Animator on this
            // object.
            if (onInteractAnimation != string.Empty)
            {
                this.GetComponent<Animator>().Play(onInteractAnimation);
            }

            if (OnInteractWellbeingEffect)
            {
                SurvivorCoreInstance.SurvivorHealthInstance.OnWellbeingEffect(OnInteractWellbeingEffect);
            }

            InteractionEntity.InteractOver();
            // Disabled right after use; OnEnvironmentMinutePassed turns it back on.
            InteractionEntity.IsInteractable = false;

            MinutesSinceInteracted = 0;
        }

        #region IEnvironmentTimeListener

        public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
            MinutesSinceInteracted++;
            // After the cooldown, every tick sets IsInteractable to true again, even when it is
            // already true.
            if (MinutesSinceInteracted > CooldownMinutes)
            {
                InteractionEntity.IsInteractable = true;
            }
        }

        public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
        {
        }

        public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
        {
        }

        #endregion // IEnvironmentTimeListener
    }
}
