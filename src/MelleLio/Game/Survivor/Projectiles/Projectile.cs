/*
 * Moves a fired projectile with its own integration rather than rigidbody physics, adding gravity
 * scaled by drop and wind on each sub-step and testing for hits along the path.
 * SurvivorProjectileSpawner adds this component and calls OnInitialize, which copies the gun's
 * stats and sets a randomly spread start velocity. Update then advances the projectile until the
 * travelled distance exceeds the range or a hit ends it. Single projectiles raycast each sub-step
 * segment, while shrapnel projectiles sweep a sphere that widens with distance once per frame.
 * OnHit applies damage or surface effects, then either keeps the projectile flying through a
 * penetrable surface, destroys it, or leaves a pickable copy at the hit point.
 */
using MelleLio.Audio;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Equipables;
using MelleLio.Game.Mechanics.Surfaces;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Rendering.PostProcessing;
using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;

namespace MelleLio.Game.Survivor.Projectiles
{
    [HideMonoScriptAttribute]
    [RequireComponent(typeof(AudioSource))]
    public class Projectile : MonoBehaviour
    {
        public float CurrentSpeed { get; private set; }
        public float CurrentDrop { get; private set; }
        public float CurrentSpread { get; private set; }

        public float CurrentRange { get; private set; }

        public float CurrentDamageMultiplier { get; private set; }

        public float CurrentBleedingMultiplier { get; set; }

        public float CurrentWindMulti { get; private set; }

        /// <summary>
        /// single raycasts along the path; shrapnel checks a growing sphere. OnInitialize picks one
        /// from GunProjectileShrapnel.
        /// </summary>
        public enum ProjectileBehaviour
        {
            single,
            shrapnel
        }
        /// <summary>
        /// destroy removes the projectile on impact; detach first leaves a static copy at the hit
        /// point.
        /// </summary>
        public enum HitBehaviour
        {
            destroy,
            detach
        }

        public int ProjectilePredictionStepsPerFrame { get; private set; }
        public float ProjectileCurrentDistance { get; private set; }

        public HitBehaviour ProjectileHitBehaviour { get; private set; }

        public ProjectileBehaviour ProjectileCheckBehaviour { get; private set; }
        public Vector3 ProjectileCurentVelocity { get; private set; }
        public Vector3 ProjectileCurrentWindVelocity { get; private set; }


        public EquipmentItem GunReference { get; private set; }
        public SurvivorProjectileSpawner Spawner { get; set; }

        public AudioSource AudioSourceInstance {get; set;}
        /// <summary>
        /// Colliders already considered by the shrapnel sweep; each one is considered at most once
        /// per projectile.
        /// </summary>
        public List<Collider> HitColliders { get; set; }

        /// <summary>
        /// Set by OnHit when the struck surface allows penetration; this tells Update to keep
        /// moving instead of stopping.
        /// </summary>
        private bool _penetrated;

        private void Update()
        {
            Vector3 projectileCurrentposition = transform.position;
            // Splits the frame into sub-steps of 1/ProjectilePredictionStepsPerFrame of
            // Time.deltaTime. For example, with 6 steps each sub-step integrates about a sixth of
            // the frame, so fast projectiles test short segments.
            float step = (1f / ProjectilePredictionStepsPerFrame);
            for (float i = 0f; i < 1f; i += step)
            {
                ProjectileCurentVelocity += Physics.gravity * CurrentDrop * step * Time.deltaTime;
                ProjectileCurentVelocity += ProjectileCurrentWindVelocity * CurrentWindMulti * step * Time.deltaTime;
                // Despite its name, this is the next position: the current position advanced by
                // the sub-step velocity.
                Vector3 _newVelocity = projectileCurrentposition + (ProjectileCurentVelocity * step * Time.deltaTime);
                ProjectileCurrentDistance += Vector3.Distance(projectileCurrentposition, _newVelocity);

                // Exceeding the range ends the flight: optional end-of-life particles spawn at the
                // would-be position, then the object is destroyed and the rest of the frame's
                // motion is skipped.
                if (ProjectileCurrentDistance > CurrentRange)
                {
                    if (GunReference.GunProjectileEndOfLifeParticles)
                    {
                        GameObject go = Instantiate(GunReference.GunProjectileEndOfLifeParticles, _newVelocity, Quaternion.identity);
                        go.GetComponent<ParticleSystem>().Play();

                    }

                    Destroy(gameObject);
                    return;
                }

                // Fraction of the gun's full range already travelled, clamped to 0..1. Damage
                // weights use its complement: 25 of 100 units gives 0.25 and a weight of 0.75.
                float distanceTraveledNormalized = Mathf.Clamp01(ProjectileCurrentDistance / GunReference.GunProjectileRange);

                if (ProjectileCheckBehaviour == ProjectileBehaviour.single)
                {

                    // The raycast covers exactly this sub-step segment and ignores triggers.
                    if (Physics.Raycast(new Ray(projectileCurrentposition, _newVelocity - projectileCurrentposition), out RaycastHit hit,
                        (_newVelocity - projectileCurrentposition).magnitude, Spawner.BulletHitMask, QueryTriggerInteraction.Ignore))
                    {
                        OnHit(hit, 1-distanceTraveledNormalized);
                        // A non-penetrating hit has already queued destruction in OnHit, so the
                        // loop stops here. After a penetrating hit, the projectile keeps
                        // travelling.
                        if (!_penetrated)
                            break;
                    }
                }
                
                else if (i < step) 
                {
                    // Shrapnel runs only on the first sub-step of each frame (i < step), and its
                    // radius grows with distance. For example, a max radius of 2, 50 percent of
                    // the range travelled and a spread of 1 give a radius of 1.
                    float maxRadiusAtDistance = GunReference.GunProjectileShrapnelMaxRadius * distanceTraveledNormalized * CurrentSpread;
                    foreach (Collider col in Physics.OverlapSphere(projectileCurrentposition, maxRadiusAtDistance, Spawner.BulletHitMask, QueryTriggerInteraction.Ignore))
                    {
                        // Each collider is recorded before the line-of-sight raycast, so it is
                        // never considered again even if that raycast misses.
                        if (!HitColliders.Contains(col))
                        {
                            HitColliders.Add(col);

                            Vector3 closestPoint = col.ClosestPoint(projectileCurrentposition);
                            // The weight falls off with distance from the sphere centre and with
                            // travelled distance. For example, radius 1, closest point 0.25 away,
                            // falloff 1 and half the range travelled give 0.75 / 1 / 1 * 0.5 =
                            // 0.375.
                            float damageWeight = (maxRadiusAtDistance - Vector3.Distance(projectileCurrentposition, closestPoint)) / GunReference.GunProjectileShrapnelRadiusFallOff / maxRadiusAtDistance * (1-distanceTraveledNormalized);
                            
                            // A raycast toward the closest point, slightly longer than the radius,
                            // finds the actual surface for hit effects. The first confirmed hit
                            // ends this frame's sphere check.
                            if (Physics.Raycast(new Ray(projectileCurrentposition, closestPoint - projectileCurrentposition), out RaycastHit hit, maxRadiusAtDistance + 0.1f, Spawner.BulletHitMask, QueryTriggerInteraction.Ignore))
                            {
                                OnHit(hit, damageWeight);
                                break;
                            }
                        }      
                    }
                }

                projectileCurrentposition = _newVelocity;
            }
            // The transform is written once, after all sub-steps have run.
            transform.position = projectileCurrentposition;
        }
        /// <summary>
        /// Must run before the first Update, which uses the step count, GunReference and Spawner.
        /// SurvivorProjectileSpawner.Fire calls it right after positioning and aiming the object,
        /// because the start velocity is taken from transform.forward.
        /// </summary>
        public void OnInitialize(SurvivorProjectileSpawner spawner, EquipmentItem gunReference, int predictionSteps, bool hipFire, float accuracy = 1f, float damageMultiplier = 1f, float bleedingMultiplier = 1f)
        {
            AudioSourceInstance = GetComponent<AudioSource>();

            Spawner = spawner;
            ProjectileHitBehaviour = gunReference.GunProjectileDestroyOnInpact ? HitBehaviour.destroy : HitBehaviour.detach;
            ProjectileCheckBehaviour = gunReference.GunProjectileShrapnel ? ProjectileBehaviour.shrapnel : ProjectileBehaviour.single;

            GunReference = gunReference;
            ProjectilePredictionStepsPerFrame = predictionSteps;
            CurrentSpeed = gunReference.GunProjectileVelocity;
            CurrentDrop = gunReference.GunProjectileDrop;
            CurrentSpread = hipFire ? gunReference.GunProjectileSpreadHip : gunReference.GunProjectileSpread;
            CurrentRange = gunReference.GunProjectileRange;
            CurrentDamageMultiplier = damageMultiplier;
            CurrentBleedingMultiplier = bleedingMultiplier;
            ProjectileCurrentDistance = 0f;
            CurrentWindMulti = gunReference.GunProjectileWindEffect;

            ProjectileCurentVelocity = transform.forward * CurrentSpeed;
            // Spread is a random offset on the local right and up axes, scaled by accuracy. For
            // example, spread 2 and accuracy 0.5 give each offset in -1..1, added to a forward
            // speed of GunProjectileVelocity.
            ProjectileCurentVelocity += transform.right * UnityEngine.Random.Range(-CurrentSpread * accuracy, CurrentSpread * accuracy);
            ProjectileCurentVelocity += transform.up * UnityEngine.Random.Range(-CurrentSpread * accuracy, CurrentSpread * accuracy);

            // A fresh list per shot, so shrapnel hit tracking starts empty.
            HitColliders = new List<Collider>();
        }

        /// <summary>
        /// Applies one hit and, unless a penetrable surface was struck, ends this projectile.
        /// </summary>
        private void OnHit(RaycastHit target, float damageWeight = 1f)
        {
            // Cleared on every hit, so only the latest surface decides whether Update continues.
            _penetrated = false;
            AIAgentHitbox hitAgent = target.collider.GetComponent<AIAgentHitbox>();

            if (hitAgent != null)
            {
                // Damage is the gun's base damage times the shot multiplier times the hit weight,
                // e.g. 40 * 1.5 * 0.75 = 45. It is passed along with the bleed chance, the
                // equipment transform, the hit point and the gun.
                hitAgent.DealDamage(GunReference.GunProjectileDamage* CurrentDamageMultiplier * damageWeight, GunReference.GunProjectileBleedChance, Spawner.SurvivorEquipmentInstance.transform, target.point, GunReference);

                if (Spawner.FleshFallbackDescriptor.ProjectileHitParticle)
                {
                    // LookAt toward the point plus the normal aims the effect's forward axis along
                    // the surface normal.
                    Instantiate(Spawner.FleshFallbackDescriptor.ProjectileHitParticle, target.point,Quaternion.identity).transform.LookAt(target.point + target.normal);
                }
                else
                {
                    Debug.LogWarning("FleashParticleFallback not assigned in Projectile System");
                }

                if (Spawner.FleshFallbackDescriptor.ProjectileHitAudioclip)
                {
                    AudioSource.PlayClipAtPoint(Spawner.FleshFallbackDescriptor.ProjectileHitAudioclip , target.point, AudioManager.GetMixerVolumeFor(AudioManager.PropertyEnvironment));
                }
                else
                {
                    Debug.LogWarning("FleshAudioFallback not assigned in Projectile System");
                }
            }
            else
            {
                // For non-agent hits, hallucination actors are notified first. Effects then come
                // from the hard surface's descriptor at the hit point or, when there is none, from
                // the spawner's surface fallback.
                HallucinationsActor _hActor = target.transform.GetComponent<HallucinationsActor>();

                if (_hActor)
                    _hActor.OnHit();

                HardSurfaceInstance hardSurface = target.transform.GetComponent<HardSurfaceInstance>();
                HardSurfaceDescriptor _descriptor = hardSurface != null ? hardSurface.GetDescriptorAt(target.point) : null;
                if (_descriptor != null)
                {
                    if (_descriptor.ProjectileHitParticle)
                        Instantiate(_descriptor.ProjectileHitParticle, target.point, Quaternion.identity).transform.LookAt(target.point + target.normal);

                    AudioSource.PlayClipAtPoint(_descriptor.ProjectileHitAudioclip, target.point, AudioManager.GetMixerVolumeFor(AudioManager.PropertyEnvironment));

                    // Penetration returns before the end-of-life particles and destruction,
                    // leaving the projectile in flight.
                    if (_descriptor.ProjectilePenetration)
                    {
                        _penetrated = true;
                        return;
                    }
                }
                else
                {
                    if (Spawner.SurfaceFallbackDescriptor.ProjectileHitParticle)
                    {
                        Instantiate(Spawner.SurfaceFallbackDescriptor.ProjectileHitParticle, target.point, Quaternion.identity).transform.LookAt(target.point + target.normal);
                    }
                    else
                    {
                        Debug.LogWarning("SurfaceParticleFallback not assigned in Projectile System");
                    }

                    if (Spawner.SurfaceFallbackDescriptor.ProjectileHitAudioclip)
                    {
                        AudioSource.PlayClipAtPoint(Spawner.SurfaceFallbackDescriptor.ProjectileHitAudioclip, target.point, AudioManager.GetMixerVolumeFor(AudioManager.PropertyEnvironment));
                    }
                    else
                    {
                        Debug.LogWarning("SurfaceAudioFallback not assigned in Projectile System");
                    }

                }
            }

            if (GunReference.GunProjectileEndOfLifeParticles)
            {
                ParticleSystem ps = Instantiate(GunReference.GunProjectileEndOfLifeParticles, target.point, Quaternion.identity).GetComponent<ParticleSystem>();
                ps.transform.LookAt(target.point + target.normal);
                ps.Play();
            }

            // Detach clones the projectile object as a static leftover. The clone is parented to
            // the hit collider when an agent was hit, so it moves with that collider, and placed
            // at the hit point with the flight rotation. Its Projectile component is removed so it
            // stops moving, and it is made interactable and pickable if it has an
            // InteractionEntity.
            if (ProjectileHitBehaviour == HitBehaviour.detach)
            {
                
                GameObject _go = Instantiate(gameObject);

                if (hitAgent != null)
                {
                    _go.transform.SetParent(target.collider.transform, true);
                }

                _go.transform.SetPositionAndRotation(target.point, gameObject.transform.rotation);

                Object.Destroy(_go.GetComponent<Projectile>());

                var _entity = _go.GetComponent<InteractionEntity>();

                if (_entity)
                {
                    _entity.IsInteractable = true;
                    _entity.GetComponent<MelleLio.Game.Mechanics.Interactables.Pickable>().ItemAvailable = true;
                }
            }

            // The flying original is destroyed in every non-penetrating case.
            Object.Destroy(gameObject);
        }
    }
}
