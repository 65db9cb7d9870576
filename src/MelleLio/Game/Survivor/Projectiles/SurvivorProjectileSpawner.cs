/*
 * Spawns projectiles for the survivor's current ranged gun. OnSetup must run before Fire: it
 * stores the spawn point and gun, sets the aim point along the camera's forward ray at maximum
 * range, and turns the spawn point toward it. Fire then creates the projectile object at the spawn
 * point, facing that aim point, and initializes it with the step count. It also passes this
 * spawner, from which Projectile reads the hit mask and fallback descriptors.
 */
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Equipables;
using MelleLio.Game.Mechanics.Surfaces;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace MelleLio.Game.Survivor.Projectiles
{
    [RequireComponent(typeof(SurvivorEquipment))]
    [RequireComponent(typeof(SurvivorCore))]
    public class SurvivorProjectileSpawner : MonoBehaviour
    {

        #region Bullet System

        /// <summary>
        /// Sub-steps per frame handed to every projectile; more steps mean shorter collision
        /// segments.
        /// </summary>
        [SerializeField] private int bulletSystemPredictionStepsPerFrame = 6;
        public int BulletSystemPredictionStepsPerFrame => bulletSystemPredictionStepsPerFrame;

        #endregion

        [SerializeField, Title("Projectile Settings")] private float bulletSystemMaxRange;
        public float BulletSystemMaxRange => bulletSystemMaxRange;
        [SerializeField] private LayerMask bulletHitMask;
        public LayerMask BulletHitMask => bulletHitMask;

        [SerializeField, Title("Particle Settings")] private HardSurfaceDescriptor surfaceFallbackDescriptor;
        public HardSurfaceDescriptor SurfaceFallbackDescriptor => surfaceFallbackDescriptor;
        [SerializeField] private HardSurfaceDescriptor fleshFallbackDescriptor;
        public HardSurfaceDescriptor FleshFallbackDescriptor => fleshFallbackDescriptor;

        public Camera SurvivorCameraInstance { get; set; }
        public SurvivorEquipment SurvivorEquipmentInstance { get; set; }
        public EquipmentItem GunReference { get; set; }
        public ItemRangedGun GunLogicReference { get; set; }

        public ProjectileSpawnPoint ProjectileStartPoint { get; set; }
        public Vector3 ProjectileEndPoint { get; set; }

        public void OnEnable()
        {
            // Fills the cached references from sibling components only when they have not already
            // been assigned.
            if(SurvivorEquipmentInstance == null)
            {
                SurvivorEquipmentInstance = GetComponent<SurvivorEquipment>();
            }
            if(SurvivorCameraInstance == null)
            {
                SurvivorCameraInstance = GetComponent<SurvivorCore>().CameraInstance;
            }
        }

        public void OnSetup(ItemRangedGun currentItemInstance, EquipmentItemRuntime currentGun, ProjectileSpawnPoint spawnPoint)
        {
            ProjectileStartPoint = spawnPoint;
            // Aim point: the camera position plus forward times BulletSystemMaxRange, e.g. 500
            // units straight ahead of the view. Shots fired from the offset spawn point converge
            // on it.
            ProjectileEndPoint = SurvivorCameraInstance.transform.position + (SurvivorCameraInstance.transform.forward * BulletSystemMaxRange);
            GunReference = currentGun.Reference;
            GunLogicReference = currentItemInstance;

            // Feeds the spawn point's gizmo preview with the gun's range and drop values.
            ProjectileStartPoint.SetupVelocity(GunReference.GunProjectileRange, GunReference.GunProjectileDrop);
            ProjectileStartPoint.transform.LookAt(ProjectileEndPoint);
        }

        public void Fire(bool hipFire, float accuracy = 1f, float damageMultiplier = 1f, float bleedingMultiplier = 1f)
        {
            GameObject _go;

            if (GunReference.GunProjectilePrefab)
            {
                _go = Instantiate(GunReference.GunProjectilePrefab);
            }
            else
            {
                _go = new GameObject("projectile");
            }

            // Adding Projectile also adds an AudioSource through RequireComponent if the object
            // lacks one.
            Projectile _p = _go.AddComponent<Projectile>();

            _go.transform.position = ProjectileStartPoint.transform.position;
            // Position and facing must be set before OnInitialize, which builds the start velocity
            // from transform.forward.
            _go.transform.LookAt(ProjectileEndPoint);


            _p.OnInitialize(this, GunReference, BulletSystemPredictionStepsPerFrame, hipFire, accuracy, damageMultiplier, bleedingMultiplier);
        }
    }
}
