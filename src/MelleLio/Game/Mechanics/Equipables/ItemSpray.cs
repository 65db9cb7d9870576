/*
 * An equipable spray that fires while its control is active and the survivor is grounded. Each
 * burst plays particles and a sound for half a second and scares an AIAgent struck by a single
 * ray. A flag set by the coroutine blocks new bursts until the current one ends, so holding the
 * control repeats about every 0.5 s.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Sirenix.OdinInspector;

using MelleLio.Audio;

namespace MelleLio.Game.Mechanics.Equipables
{
    public class ItemSpray : ItemLogicBase
    {
        [TitleAttribute("Item Logic - Spray")]
        [SerializeField, Required]
        private ParticleSystem particleSystemInstance;

        public ParticleSystem ParticleSystemInstance { get { return particleSystemInstance; } }

        [HeaderAttribute("Range Settings")]
        [SerializeField, Required]
        private Transform raycastOrigin;

        public Transform RaycastOrigin { get { return raycastOrigin; } }

        [SerializeField]
        private LayerMask raycastMask;

        public LayerMask RaycastMask { get { return raycastMask; } }

        [SerializeField]
        private float raycastRange;

        public float RaycastRange { get { return raycastRange; } }

        [SerializeField]
        private bool affectsAI = true;

        [HeaderAttribute("Control Settings")]
        [SerializeField]
        private string controlsSpray;

        public string ControlsSpray { get { return controlsSpray; } }

        /// <summary>
        /// True for the length of a burst. Initialize clears it, as does the end of Shoot.
        /// </summary>
        public bool CurrentAttackState { get; set; }

        [HeaderAttribute("FX Settings")]
        [SerializeField]
        private AudioClip audioSpray;

        protected override void Update()
        {
            base.Update();
            if (SurvivorCoreInstance.Paused) { return; }
            if (Control.ListenAction(ControlsSpray))
            {
                OnShoot();
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            CurrentAttackState = false;
        }

        public void OnShoot()
        {
            // A press during a burst is dropped, not queued.
            if (CurrentAttackState) { return; }
            // An airborne survivor cannot spray, and the press is ignored.
            if (!SurvivorCoreInstance.MovementCharacterController.isGrounded) { return; }
            StartCoroutine(Shoot());
        }

        private IEnumerator Shoot()
        {
            CurrentAttackState = true;
            ParticleSystemInstance.Play();

            // Check for AI impact
            if (Physics.Raycast(SurvivorCoreInstance.CameraInstance.transform.position, RaycastOrigin.forward, out RaycastHit raycastHit, RaycastRange, RaycastMask))
            {
                // The ray starts at the camera but points along RaycastOrigin's forward axis, and
                // it is cast once per burst. Only an AIAgent on the hit transform itself is found,
                // and it is scared only when affectsAI is set.
                AIAgent agent = raycastHit.transform.GetComponent<AIAgent>();
                if (affectsAI && agent != null)
                {
                    agent.DealScare(SurvivorEquipmentInstance.transform, true);
                }
            }

            // Audio
            if (audioSpray)
            {
                AudioSource.PlayClipAtPoint(audioSpray, transform.position, AudioManager.GetMixerVolumeFor(AudioManager.PropertyEnvironment));
            }

            // The fixed 0.5 s wait sets both how long the particles play and the minimum gap
            // between bursts.
            yield return new WaitForSeconds(0.5f);
            ParticleSystemInstance.Stop();
            CurrentAttackState = false;
        }
    }
}
