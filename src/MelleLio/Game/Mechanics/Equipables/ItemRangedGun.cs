/*
 * Drives a held firearm or bow through three states: aiming, shooting and reloading. Update calls
 * OnAim every frame and then either OnReload or OnShoot from input. Shoot and Reload are
 * coroutines that hold CurrentShootingState or CurrentReloadingState for an animation duration
 * divided by a speed factor, and the On methods refuse to start new actions while those are set.
 * While aiming, OnAim also zooms the field of view, adds sway to the camera offset and triggers
 * stamina-related health actions. The handling stat affects sway and reload speed, and for bows
 * the archery skill scales damage and shot cost.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Sirenix.OdinInspector;
using MelleLio.Game.Survivor.Projectiles;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor;
using Doozy.Engine;
using MelleLio.Game.Survivor.Skills;

namespace MelleLio.Game.Mechanics.Equipables
{
    [HideMonoScript]
	public class ItemRangedGun : ItemLogicBase
	{
        [TitleAttribute("Item Logic - Gun")]
        [SerializeField, Required] private Survivor.Health.Stat healthStatHandling = null;
        [SerializeField] private bool reloadAutomatically;
        [SerializeField] private bool isBow = false;
        [SerializeField, ShowIfAttribute("isBow", true), Indent(1)] private Renderer bowArrowGraphics = null;
        [Header("Health")]
        [SerializeField] private Survivor.Health.Action healthActionAim;
        [SerializeField] private Survivor.Health.Action healthActionSteadyAim;
        [Header("Sway Settings")]
        [SerializeField] private AnimationCurve swayX;
        [SerializeField] private AnimationCurve swayY;
        [SerializeField] private float aimFovZoom = 10.0f;
        [SerializeField] private float swayEvalSpeed = 1.0f;
        [SerializeField, Range(0,1)] private float holdBreathSwayAttenuation = 0.9f;
        [SerializeField] private float holdBreathSmoothTime;
        [SerializeField] private float holdBreathMaxSpeed;
        /// <summary>
        /// Running velocity for SmoothDamp. It is passed by reference every aiming frame so the
        /// smoothing keeps its momentum.
        /// </summary>
        [SerializeField] private float holdBreathVelocity;
        /// <summary>
        /// Smoothed sway reduction: 0 means full sway and 1 means none. It starts at 1, so the
        /// first aim begins steady and eases into sway. It is not reset when aiming stops.
        /// </summary>
        private float HoldBreath { get; set; } = 1;

        [Header("Skill settings")]
        [SerializeField, ShowIfAttribute("isBow", true)] private Skill skillArchery;
        [SerializeField, ShowIfAttribute("isBow", true), Indent(1)] private string skillEffectorDamage;
        [SerializeField, ShowIfAttribute("isBow", true), Indent(1)] private string skillEffectorStamina;
        [SerializeField, ShowIfAttribute("isBow", true), Indent(1)] private string skillEffectorAimtime;

        [Header("Animation Settings")]
        [SerializeField] private string animatorShootProperty;
        [SerializeField] private string animatorShootEmptyProperty;
        [SerializeField] private string animatorAttackSpeedProperty;
        [SerializeField] private float animatorShootEmptyDuration;
        [SerializeField] private float animatorShootDuration;
        [Space]
        [SerializeField] private string animatorReloadProperty;
        [SerializeField] private string animatorReloadEndProperty;
        [SerializeField] private string animatorReloadSpeedProperty;
        [SerializeField] private float animatorReloadDuration;
        [Space]
        [SerializeField] private string animatorAimProperty;

        [Header("Audio Settings")]
        [SerializeField, Required] private AudioSource audioSourceInstance = null;
        [SerializeField, Required] private AudioClip audioShoot = null;
        [SerializeField, Required] private AudioClip audioShootEmpty = null;
        [SerializeField, Required] private AudioClip audioReload = null;

        [Header("Particle Settings")]
        [SerializeField, Required] private ParticleSystem muzzleParticleSystem = null;

        [Header("Control Settings")]
        [SerializeField] private string controlsShoot;
        [SerializeField] private string controlsAim;
        [SerializeField] private string controlsBreath;
        [SerializeField] private string controlsReload;

        [Header("Debug")]
        [SerializeField] bool debug = false;
        [SerializeField] bool debugAim = false;

        public float AnimatorReloadDuration => animatorReloadDuration;
        public string AnimatorAimProperty => animatorAimProperty;
        public string AnimatorShootProperty => animatorShootProperty;
        public string AnimatorShootEmptyProperty => animatorShootEmptyProperty;
        public string AnimatorReloadProperty => animatorReloadProperty;
        public float AnimatorShootDuration => animatorShootDuration;
        public float AnimatorShootEmptyDuration => animatorShootEmptyDuration;
        public string AnimatorAttackSpeedProperty => animatorAttackSpeedProperty;
        public string AnimatorReloadSpeedProperty => animatorReloadSpeedProperty;
        public AudioSource AudioSourceInstance => audioSourceInstance;
        public AudioClip AudioShoot => audioShoot;
        public AudioClip AudioShootEmpty => audioShootEmpty;
        public AudioClip AudioReload => audioReload;
        public string ControlsShoot => controlsShoot;
        public string ControlsAim => controlsAim;
        public SurvivorProjectileSpawner SurvivorProjectileSpawnerInstance { get; set; } = null;
        public bool CurrentAimingState { get; set; } = false;
        public bool CurrentShootingState { get; set; } = false;
        public bool CurrentReloadingState { get; set; } = false;
        public bool CurrentReloadingCancelState { get; set; } = false;
        public bool IsBow { get => isBow; set => isBow = value; }
        /// <summary>
        /// Seconds spent aiming in a row. It is the x input of the sway curves and switches the aim
        /// health-action argument after 3 s.
        /// </summary>
        private float AimTime { get; set; } = 0f;

        protected override void Update()
        {
            base.Update();

            if (SurvivorCoreInstance.Paused)
            {
                return;
            }

            // aim and zoom
            if (Control.ListenAction(ControlsAim) || debugAim == true)
            {
                OnAim(true);
            }
            else
            {
                OnAim(false);
            }

            // Bows have no manual reload. For guns, a reload press this frame takes priority over
            // shooting.
            if (IsBow == false && Control.ListenActionStart(controlsReload))
            {
                OnReload();
            }
            else
            // shoot
            if (Control.ListenAction(ControlsShoot))
            {
                OnShoot();
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Fetched from the equipment's GameObject. Shoot dereferences it, so Initialize must
            // run before firing.
            SurvivorProjectileSpawnerInstance = SurvivorEquipmentInstance.GetComponent<SurvivorProjectileSpawner>();
            CurrentAimingState = false;
        }

        public void OnAim(bool value)
        {
            // During a reload aim state is frozen, so Reload calls OnAim(false) before setting the
            // reloading flag.
            if (CurrentReloadingState)
            {
                return;
            }

            if (SurvivorCoreInstance.MovementCharacterController.isGrounded == false)
            {
                value = false;
            }

            if (IsBow && SurvivorCore.InstanceHealthModule.StatGetValue("stamina") < 0.001f)
            {
                value = false;
            }

            if (IsBow && bowArrowGraphics)
            {
                // The nocked arrow shows only while aiming and not mid-shot.
                bowArrowGraphics.enabled = value && !CurrentShootingState;
            }
            SurvivorAnimatorInstance.SetBoolProperty(AnimatorAimProperty, value);

            // play sound for bow aim
            if (isBow && CurrentAimingState != value && CurrentAimingState == true)
            {
                AudioSourceInstance.PlayOneShot(AudioReload);
            }

            CurrentAimingState = value;

            // An empty bow cannot stay drawn. Aim is cancelled, and with automatic reload turned
            // on a reload starts.
            if (CurrentAimingState && EquipmentItemInstance.GunLoadedAmmo == 0 && IsBow)
            {
                CurrentAimingState = false;

                if (reloadAutomatically)
                {
                    OnReload();
                }
            }

            // Written again because the ammo check above may have cancelled the aim that was first
            // sent to the animator.
            SurvivorAnimatorInstance.SetBoolProperty(AnimatorAimProperty, CurrentAimingState);

            // Follows the requested value rather than CurrentAimingState, so sprint stays paused
            // on the frame an empty bow's aim is cancelled.
            SurvivorCoreInstance.SprintingPaused = value;

            if (value && !IsBow)
            {
                // Guns hide the crosshair while aiming. Bows always keep it.
                GameEventMessage.SendEvent("UIGlobals_OnHideCrosshair");
            }
            else
            {
                GameEventMessage.SendEvent("UIGlobals_OnShowCrosshair");
            }
            if (CurrentAimingState)
            {
                // zoom
                SurvivorCoreFov.AddWorldFovOffset(-aimFovZoom);

                // sway
                SurvivorCore core = SurvivorEquipmentInstance.GetComponent<SurvivorCore>();

                bool hasStamina = SurvivorCore.InstanceHealthModule.StatGetValue("stamina") > 0.001f;
                // Hold-breath steadying also needs the handling stat above 0.6. Below that, sway
                // speed also rises by 1.
                bool hasHealth = SurvivorEquipmentInstance.SurvivorHealthInstance.StatGetValue(healthStatHandling.Id) > 0.6f;

                float targetSway = 0;

                if (Control.ListenAction(controlsBreath))
                {
                    if (hasStamina && hasHealth)
                    targetSway = holdBreathSwayAttenuation;
                    // The steady-aim action is triggered whenever breath is held, even when
                    // stamina or health is too low to reduce sway.
                    SurvivorCore.InstanceHealthModule.TriggerHealthAction(healthActionSteadyAim, 1/Time.deltaTime);
                }
                else
                {
                    // The second argument is 10000 for the first 3 s of aiming and 1/deltaTime
                    // after that.
                    SurvivorCore.InstanceHealthModule.TriggerHealthAction(healthActionAim, AimTime > 3.0f ? 1/Time.deltaTime : 10000);
                }

                HoldBreath = Mathf.SmoothDamp(HoldBreath, targetSway, ref holdBreathVelocity, holdBreathSmoothTime, holdBreathMaxSpeed, Time.deltaTime);

                // Example: holding breath with attenuation 0.9 brings HoldBreath to 0.9, so
                // finalSway is 0.1. Not holding lets it settle at 0, giving 1.
                float finalSway = 1 - HoldBreath;

                // Adds the missing part of the handling stat, clamped to 0.1–1. Example: stat 0.5
                // adds 0.5, so a held breath gives 0.1 + 0.5 = 0.6 and a normal aim gives 1.5.
                finalSway += 1 - Mathf.Clamp(SurvivorEquipmentInstance.SurvivorHealthInstance.StatGetValue(healthStatHandling.Id), 0.1f, 1.0f);


                float finalSpeedScale = hasHealth ? swayEvalSpeed : swayEvalSpeed + 1.0f;
                           
                Vector2 aimRotation = new Vector2
                    (swayX.Evaluate(AimTime * finalSpeedScale) * finalSway,
                    swayY.Evaluate(AimTime * finalSpeedScale) * finalSway);

                // Sway is added to the core's camera offset on each aiming frame, using the curves
                // sampled at the scaled aim time.
                core.CameraOffset += aimRotation;

                AimTime += Time.deltaTime;
            }
            else
            {
                AimTime = 0;
            }
        }

        /// <summary>
        /// Called every frame while shoot is held, so the busy flags are what limit the rate of
        /// fire.
        /// </summary>
        public void OnShoot()
        {
            // check if grounded
            if (SurvivorCoreInstance.MovementCharacterController.isGrounded == false)
            {
                return;
            }

            // Shots are only possible while aiming.
            if (CurrentAimingState == false)
            {
                return;
            }

            if (CurrentReloadingState || CurrentShootingState)
            {
                return;
            }

            float shootSpeed = EquipmentItemInstance.Reference.GunHandlingShootSpeed;

            StartCoroutine(Shoot(shootSpeed));
        }

        public void OnReload()
        {
            // check if grounded
            if (SurvivorCoreInstance.MovementCharacterController.isGrounded == false)
            {
                return;
            }

            float reloadSpeed = EquipmentItemInstance.Reference.GunHandlingReloadSpeed;

            // Scales by the handling stat clamped to 0.6–1. Example: speed 1.0 with stat 0.3 gives
            // 0.6, so a 2 s reload animation keeps the weapon busy for 2/0.6 ≈ 3.3 s.
            reloadSpeed *= Mathf.Clamp(SurvivorEquipmentInstance.SurvivorHealthInstance.StatGetValue(healthStatHandling.Id), 0.6f, 1.0f);

            StartCoroutine(Reload(reloadSpeed));
        }

        private IEnumerator Shoot(float speed)
        {
            // The debug flag skips the empty check, letting an empty weapon go through the normal
            // firing path.
            if (EquipmentItemInstance.GunLoadedAmmo == 0 && !debug)
            {
                AudioSourceInstance.PlayOneShot(AudioShootEmpty);
                SurvivorAnimatorInstance.SetFloatProperty(AnimatorAttackSpeedProperty, speed);
                SurvivorAnimatorInstance.SetTriggerProperty(AnimatorShootEmptyProperty);

                CurrentShootingState = true;
                yield return new WaitForSeconds(AnimatorShootEmptyDuration / speed);
                CurrentShootingState = false;

                if (EquipmentItemInstance.GunLoadedAmmo == 0 && reloadAutomatically)
                {
                    OnReload();
                }
            }
            else
            {
                if (IsBow)
                {
                    if (bowArrowGraphics)
                    {
                        bowArrowGraphics.enabled = false;
                    }

                    float activeCost = 1.0f;

                    // The bow's stamina change starts at 1 and is scaled by the archery skill's
                    // stamina effector.
                    activeCost *= SurvivorSkillsInstance.GetValue(skillArchery, skillEffectorStamina);

                    SurvivorCore.InstanceHealthModule.StatAddValue("stamina", activeCost);
                }

                float decayCost = 1.0f;
                // Decay and ammo use are applied before the projectile is spawned.
                SurvivorEquipmentInstance.DecayAddActive(EquipmentItemInstance, false, decayCost);
                EquipmentItemInstance.AmmoUse();

                float damageScale = 1.0f;

                if (IsBow)
                {
                    damageScale *= SurvivorSkillsInstance.GetValue(skillArchery, skillEffectorDamage);
                }

                float speedScale = 1.0f;

                float speedVariationScale = 1.0f;

                // The spawner is set up again on every shot with this weapon, its item and the
                // spawn point among its children, then fired.
                SurvivorProjectileSpawnerInstance.OnSetup(this, EquipmentItemInstance, GetComponentInChildren<ProjectileSpawnPoint>());
                SurvivorProjectileSpawnerInstance.Fire(CurrentAimingState == false, speedVariationScale, damageScale, speedScale);
                AudioSourceInstance.PlayOneShot(AudioShoot);
                SurvivorAnimatorInstance.SetFloatProperty(AnimatorAttackSpeedProperty, speed);
                SurvivorAnimatorInstance.SetTriggerProperty(AnimatorShootProperty);

                if (muzzleParticleSystem != null)
                {
                    muzzleParticleSystem.Play();
                }

                CurrentShootingState = true;
                yield return new WaitForSeconds(AnimatorShootDuration / speed);
                CurrentShootingState = false;

                // Ammo is checked again after the busy window, so the last round can start an
                // automatic reload.
                if (EquipmentItemInstance.GunLoadedAmmo == 0 && reloadAutomatically)
                {
                    OnReload();
                }
            }
        }

        private IEnumerator Reload(float speed)
        {
            // Clears any pending reload triggers so stale ones cannot replay the animation.
            SurvivorAnimatorInstance.ResetTriggerProperty(AnimatorReloadProperty);
            SurvivorAnimatorInstance.ResetTriggerProperty(animatorReloadEndProperty);

            EquipmentItem handling = EquipmentItemInstance.Reference;
            EquipmentItem ammoRef = handling.GunAmmoRequirement;

            // Rounds missing from the magazine. Example: a 6-round magazine holding 2 gives 4, so
            // at most 4 ammo items are used. A full magazine ends without animation.
            int loadDelta = handling.GunAmmoMagazineSize - EquipmentItemInstance.GunLoadedAmmo;

            if (loadDelta == 0)
            {
                yield break;
            }

            EquipmentItemRuntime ammoItem = SurvivorEquipmentInstance.ItemContainer.Find((x) => x.Reference == ammoRef);

            if (ammoItem == null) 
            {
                // With no matching ammo in the container, the reload ends before cancelling aim or
                // playing anything.
                yield break;
            }

            // Must come before CurrentReloadingState is set, because OnAim returns early while
            // reloading.
            OnAim(false);

            // Loads one round at a time and removes one ammo item for each. It ends when ammo runs
            // out or the reported loaded amounts cover loadDelta.
            while (ammoItem != null && loadDelta > 0)
            {
                int ammoDelta = EquipmentItemInstance.AmmoLoad(1);
                SurvivorEquipmentInstance.RemoveItem(ammoItem);
                loadDelta -= ammoDelta;
                ammoItem = SurvivorEquipmentInstance.ItemContainer.Find((x) => x.Reference == ammoRef);
            }

            SurvivorAnimatorInstance.SetFloatProperty(AnimatorReloadSpeedProperty, speed);
            SurvivorAnimatorInstance.SetTriggerProperty(AnimatorReloadProperty);
            AudioSourceInstance.PlayOneShot(AudioReload);

            CurrentReloadingState = true;
            // Holds the reloading flag for the reload duration divided by speed, then fires the
            // end trigger.
            yield return new WaitForSeconds(AnimatorReloadDuration / speed);
            SurvivorAnimatorInstance.SetTriggerProperty(animatorReloadEndProperty);
            CurrentReloadingState = false;
        }
    }
}
