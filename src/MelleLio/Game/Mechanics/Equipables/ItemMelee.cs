/*
 * Drives a held melee weapon: a swing that raycasts for a hit and, when a throwable prefab is set,
 * an aim-and-throw mode. Update reads input each frame and routes it to OnAttack or OnThrow. Both
 * start coroutines that hold CurrentAttackState true for a fixed time, which blocks new swings and
 * throws until it clears. OnAttackHitCheck does the hit test and effects, but nothing here calls
 * it, so it must be called from outside at the moment of impact. Swing speed and hit chance both
 * scale with the value of the handling health stat.
 */
using UnityEngine;

using Sirenix.OdinInspector;
using MelleLio.Audio;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Mechanics.Surfaces;

namespace MelleLio.Game.Mechanics.Equipables
{
    public class ItemMelee : ItemLogicBase
    {
        [TitleAttribute("Item Logic - Melee Setup")]
        [SerializeField] private float damageCheckRadius;
        [SerializeField] private LayerMask raycastLayerMask = int.MaxValue;
        [SerializeField] private GameObject throwablePrefab = null;

        [Header("Animation Settings")]
        [SerializeField] private string animatorAttackSpeedProperty;
        [SerializeField] private string animatorAttackMotion;
        [SerializeField] private string animationThrowEnableProperty;
        [SerializeField] private string animationThrowTriggerProperty;

        [Header("Effects Settings")]
        [SerializeField, Required] private HardSurfaceDescriptor fleshSurfaceFallback = null;
        [SerializeField, Required] private HardSurfaceDescriptor surfaceDescriptorFallback = null;

        [Header("Stats Settings")]
        [SerializeField, Required] private Survivor.Health.Stat healthStatHandling = null;
        [SerializeField] private Survivor.Health.Action healthActionMelee = null;
        [SerializeField] private Survivor.Health.Action healthActionThrow = null;

        [Header("Control Settings")]
        [SerializeField] private string controlsAttack1;
        [SerializeField] private string controlsAim;

        public float DamageCheckRadius => damageCheckRadius;
        public string AnimatorAttackSpeedProperty => animatorAttackSpeedProperty;
        public string AnimatorAttackMotion => animatorAttackMotion;
        public string ControlsAttack1 => controlsAttack1;
        /// <summary>
        /// Shared busy flag: true while Attack or Throw is waiting. OnAttack returns early and
        /// OnThrow forces aiming off while it is set. Initialize clears it.
        /// </summary>
        public bool CurrentAttackState { get; set; } = false;
        private float AimTime { get; set; } = 0.0f;
        /// <summary>
        /// Set once aim input starts while the game is unpaused, and cleared only by a pause. An
        /// aim button still held from before a pause must be pressed again before a throw can be
        /// aimed.
        /// </summary>
        private bool AllowAiming { get; set; }

        protected override void Update()
        {
            base.Update();

            if (SurvivorCoreInstance.Paused)
            {
                AllowAiming = false;
                return;
            }

            // A press of attack while aim is held does not swing. The same press reaches OnThrow
            // below and becomes a throw if aiming is allowed.
            if (Control.ListenActionStart(ControlsAttack1) && !Control.ListenAction(controlsAim))
            {
                OnAttack();
            }

            if (AllowAiming == false)
            {
                AllowAiming = Control.ListenActionStart(controlsAim);
            }

            // Called every frame, including frames with no aim, so OnThrow can reset AimTime, the
            // animator bool and the spear pose.
            OnThrow(AllowAiming && Control.ListenAction(controlsAim));
        }

        public override void Initialize()
        {
            base.Initialize();
            CurrentAttackState = false;
        }

        /// <summary>
        /// The value is forced to false while busy or when no throwable prefab is assigned. The
        /// animator and the spear pose then drop back to idle.
        /// </summary>
        public void OnThrow(bool value)
        {
            if (CurrentAttackState || !throwablePrefab)
            {
                value = false;
            }

            // Grows by the frame time while aiming and returns to 0 on any frame that is not
            // aiming.
            AimTime = value ? AimTime + Time.deltaTime : 0;

            SurvivorAnimatorInstance.SetBoolProperty(animationThrowEnableProperty, value);

            // Spears are moved and rolled into an overhead grip while aiming. They return to their
            // original local pose otherwise.
            if (EquipmentItemInstance.Reference.IsSpear)
            {
                transform.localPosition = value ? new Vector3(0.8f,0,0) : Vector3.zero;
                transform.localRotation = Quaternion.Euler(value ? new Vector3(0,0,-170) : Vector3.zero);
            }

            // A throw needs attack to be pressed this exact frame while aiming is active. Holding
            // attack does not repeat throws.
            if (Control.ListenActionStart(controlsAttack1) && value)
            {
                StartCoroutine(Throw());
            }
        }

        public void OnAttack()
        {
            if (CurrentAttackState)
            {
                return;
            }

            // Airborne swings are ignored outright, not queued.
            if (SurvivorCoreInstance.MovementCharacterController.isGrounded == false)
            {
                return;
            }

            float attackSpeed = EquipmentItemInstance.Reference.MeleeAttackSpeed;

            // An item with a zero attack speed would give a wait of 1/0 in Attack, so it is
            // treated as 1.
            if (attackSpeed == 0)
            {
                attackSpeed = 1.0f;
            }

            // Scales the speed by the handling stat clamped to 0.4–1. Example: base 1.5 with stat
            // 0.2 gives 1.5 × 0.4 = 0.6, so Attack stays busy for 1/0.6 ≈ 1.67 s.
            attackSpeed *= Mathf.Clamp(SurvivorEquipmentInstance.SurvivorHealthInstance.StatGetValue(healthStatHandling.Id), 0.4f, 1.0f);

            StartCoroutine(Attack(attackSpeed));
        }

        public void OnAttackHitCheck()
        {
            // Casts from the camera along its forward axis up to DamageCheckRadius and ignores
            // trigger colliders. A miss of the ray does nothing, including no decay.
            if (Physics.Raycast(SurvivorCoreInstance.CameraInstance.transform.position, SurvivorCoreInstance.CameraInstance.transform.forward, out RaycastHit hit, DamageCheckRadius, raycastLayerMask, QueryTriggerInteraction.Ignore))
            {
                AIAgentHitbox aiAgent = hit.collider.GetComponent<AIAgentHitbox>();

                if (aiAgent != null)
                {
                    // A rolled miss returns before damage and effects, and also skips the decay
                    // added at the end.
                    if (IsMiss())
                    {
                        return;
                    }

                    // Damage is drawn uniformly between the item's Damage.x and Damage.y.
                    float damage = Random.Range(EquipmentItemInstance.Reference.Damage.x, EquipmentItemInstance.Reference.Damage.y);
                    float bleedingChance = EquipmentItemInstance.Reference.DamageBleedingChance;

                    aiAgent.DealDamage(damage, bleedingChance, SurvivorEquipmentInstance.transform, hit.point, EquipmentItemInstance.Reference);
                    
                    if (fleshSurfaceFallback.MeleeHitParticle)
                    {
                        GameObject newBloodParticle = Instantiate(fleshSurfaceFallback.MeleeHitParticle, hit.point, Quaternion.identity);
                        // Turns the particle so it faces along the surface normal at the hit.
                        newBloodParticle.transform.LookAt(hit.point + hit.normal);
                    }
                    else
                    {
                        Debug.LogWarning("FleashParticleFallback not assigned in Projectile System");
                    }

                    if (fleshSurfaceFallback.MeleeHitAudioclip)
                    {
                        AudioSource.PlayClipAtPoint(fleshSurfaceFallback.MeleeHitAudioclip, hit.point, AudioManager.GetMixerVolumeFor(AudioManager.PropertyEnvironment));
                    }
                    else
                    {
                        Debug.LogWarning("FleshAudioFallback not assigned in Projectile System");
                    }
                }
                else
                {
                    // Anything hit that is not an AI hitbox is checked for ice holes,
                    // hallucination actors and surface descriptors. These checks run
                    // independently, so one object can match more than one.
                    var hardSurface = hit.transform.GetComponent<HardSurfaceInstance>();

                    var fishHole = hit.transform.GetComponent<FishHole>();

                    if (fishHole)
                        fishHole.BreakIce();
                    
                    var hallucinationsActor = hit.transform.GetComponent<HallucinationsActor>();
                    if (hallucinationsActor)
                        hallucinationsActor.OnHit();

                    // The descriptor is looked up at the hit point. Objects with no
                    // HardSurfaceInstance, or no descriptor there, use the fallback effects.
                    HardSurfaceDescriptor descriptor = hardSurface != null ? hardSurface.GetDescriptorAt(hit.point) : null;
                    if (descriptor != null)
                    {
                        if (descriptor.MeleeHitParticle)
                        {
                            GameObject newBloodParticle = Instantiate(descriptor.MeleeHitParticle,hit.point,Quaternion.identity);
                            newBloodParticle.transform.LookAt(hit.point + hit.normal);
                        }

                        AudioSource.PlayClipAtPoint(descriptor.ProjectileHitAudioclip, hit.point, AudioManager.GetMixerVolumeFor(AudioManager.PropertyEnvironment));
                    }
                    else
                    {
                        if (surfaceDescriptorFallback.MeleeHitParticle)
                        {
                            GameObject newBloodParticle = Instantiate(surfaceDescriptorFallback.MeleeHitParticle, hit.point, Quaternion.identity);
                            newBloodParticle.transform.LookAt(hit.point + hit.normal);
                        }
                        else
                        {
                            Debug.LogWarning("SurfaceParticleFallback not assigned in Projectile System");
                        }

                        if (surfaceDescriptorFallback.MeleeHitAudioclip)
                        {
                            AudioSource.PlayClipAtPoint(surfaceDescriptorFallback.MeleeHitAudioclip, hit.point, AudioManager.GetMixerVolumeFor(AudioManager.PropertyEnvironment));
                        }
                        else
                        {
                            Debug.LogWarning("SurfaceAudioFallback not assigned in Projectile System");
                        }
                    }
                }

                // Reached for every ray hit except a rolled miss.
                SurvivorEquipmentInstance.DecayAddActive(EquipmentItemInstance);
            }
        }

        /// <summary>
        /// Hit chance equals the handling stat clamped to 0.5–1. Example: stat 0.3 gives a 0.5
        /// chance of hitting, so half of swings miss. Stat 0.8 gives 0.8.
        /// </summary>
        private bool IsMiss()
        {
            float Stanima = SurvivorEquipmentInstance.SurvivorHealthInstance.StatGetValue(healthStatHandling.Id);
            return !(Random.Range(0.0f, 1.0f) < Mathf.Clamp(Stanima, 0.5f, 1.0f));
        }

        /// <summary>
        /// Sets the animator speed and plays the swing, then keeps the busy flag set for 1/speed
        /// seconds. The wait uses that value, not the clip length read just before.
        /// </summary>
        private System.Collections.IEnumerator Attack(float speed)
        {
            SurvivorAnimatorInstance.SetFloatProperty(AnimatorAttackSpeedProperty, speed);
            SurvivorAnimatorInstance.PlayAnimation(AnimatorAttackMotion);
            Survivor.SurvivorCore.InstanceHealthModule.TriggerHealthAction(healthActionMelee);

            float duration = SurvivorAnimatorInstance.GetAnimationLength(AnimatorAttackMotion);

            CurrentAttackState = true;
            yield return new WaitForSeconds(1.0f / speed);
            CurrentAttackState = false;
        }

        /// <summary>
        /// After a 0.2 s busy window the projectile is spawned, launched and the item is taken out
        /// of equipment.
        /// </summary>
        private System.Collections.IEnumerator Throw()
        {
            SurvivorAnimatorInstance.SetTriggerProperty(animationThrowTriggerProperty);
            Survivor.SurvivorCore.InstanceHealthModule.TriggerHealthAction(healthActionThrow);

            CurrentAttackState = true;
            yield return new WaitForSeconds(0.2f);
            CurrentAttackState = false;
            
            GameObject throwable = Instantiate(throwablePrefab);

            // Spawns slightly above the camera so the projectile starts near eye level.
            throwable.transform.position = SurvivorCoreInstance.CameraInstance.transform.position + SurvivorCoreInstance.CameraInstance.transform.up * 0.15f;

            // Aims from the held item toward a point 100 units ahead of the camera. The path then
            // converges on what the camera faces even though the item sits off the camera axis.
            Vector3 target = SurvivorCoreInstance.CameraInstance.transform.forward * 100.0f + SurvivorCoreInstance.CameraInstance.transform.position - transform.position;
            target = Vector3.Normalize(target);

            ThrowableResult throwableThrow = throwable.GetComponent<ThrowableResult>();
            // Turned off before launch so the flying projectile cannot be picked up.
            throwableThrow.InteractionEntity.IsInteractable = false;
            throwableThrow.Input(EquipmentItemInstance);
            throwableThrow.ThrowBegin(target, raycastLayerMask, SurvivorCoreInstance.transform);

            // Removed only after Input has been handed this item, so the thrown object keeps its
            // data.
            SurvivorEquipmentInstance.RemoveItem(EquipmentItemInstance);
        }
    }
}
