/*
 * Scatters randomly chosen herb prefabs over the ground inside a circle around this object and
 * parents them to it, so Despawn can clear them. Spawn first rewrites the descriptors' Chance
 * ranges into consecutive slices of 0..1. For each attempt it then picks a point, a descriptor by
 * a uniform roll and a cluster size. Each cluster member is placed only where a downward raycast
 * finds an allowed layer and a gentle enough slope, using settings from HerbManager.Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Herbs
{
    public class HerbVolume : MonoBehaviour
    {
        [SerializeField]
        private float spawnRadius;
        
        /// <summary>
        /// This is a number of placement attempts, not a hard count: a failed raycast or height
        /// check spends an attempt, and a successful one can place a whole group.
        /// </summary>
        [SerializeField]
        private int totalHerbsAllowed = 10;

        [SerializeField]
        [OnInspectorGUI("OnInspectorInstances", true)]
        private List<HerbDescriptor> herbReferences;

        [Space] 
        [SerializeField]
        private float minSpawnHeight = -9999.0f;

        [SerializeField]
        private float maxSpawnHeight = 9999.0f;

        public float SpawnRadius => spawnRadius;
        public List<HerbDescriptor> HerbReferences => herbReferences;
        public int TotalHerbsAllowed => totalHerbsAllowed;

        [Button]
        public void Spawn()
        {
            VolumeSortChances();
            
            Despawn();
            for (int i = 0; i < TotalHerbsAllowed; i++)
            {
                Vector2 pointInCircle = UnityEngine.Random.insideUnitCircle * SpawnRadius
                                        + new Vector2(transform.position.x, transform.position.z);
                // Rays start at y 2000 and travel 3000 units, so they find ground between about y
                // 2000 and -1000; this first ray uses no layer mask.
                if (Physics.Raycast(new Vector3(pointInCircle.x, 2000, pointInCircle.y), Vector3.down, out var herbRaycastHit,
                        3000))
                {
                    var herbLayers = HerbManager.Instance.HerbSpawnLayers;
                    var nextHerbPrefab = VolumeGetNextByChance(UnityEngine.Random.Range(0f, 1f));

                    if (!(nextHerbPrefab is null) && nextHerbPrefab.PrefabReference != null)
                    {
                        if (herbRaycastHit.point.y < minSpawnHeight || herbRaycastHit.point.y > maxSpawnHeight)
                            continue;
                        
                        //50% Chance
                        var spawnsCount = UnityEngine.Random.Range(0f, 1f) < 0.5f ? 1 : nextHerbPrefab.GroupingCount;
                        for (int x = 0; x < spawnsCount; x++)
                        {
                            Vector2 spawnPointInsideHerbPrefabCircle = UnityEngine.Random.insideUnitCircle * nextHerbPrefab.GroupingRadius
                                                                       + new Vector2(herbRaycastHit.point.x, herbRaycastHit.point.z);

                            // The layer test passes when the hit layer's bit is already in the
                            // mask: with mask 0b0101, layer 2 gives 0b0100 and the OR leaves the
                            // mask unchanged, while layer 1 gives 0b0111 and fails.
                            if (Physics.Raycast(
                                    new Vector3(spawnPointInsideHerbPrefabCircle.x, 2000,
                                        spawnPointInsideHerbPrefabCircle.y), Vector3.down,
                                    out var herbSpawnRaycastHit, 3000) &&
                                herbLayers == (herbLayers | (1 << herbSpawnRaycastHit.transform.gameObject.layer)) &&
                                Vector3.Angle(Vector3.up, herbSpawnRaycastHit.normal) <=
                                HerbManager.Instance.MaxSlope)
                                VolumeInstantiateAt(nextHerbPrefab, herbSpawnRaycastHit);
                        }
                    }
                }
            }
        }

        [Button]
        public void Despawn()
        {
            TransformUtil.DestroyAllChildrenImmediate(this.transform);
        }

        private void VolumeInstantiateAt(HerbDescriptor prefab, RaycastHit point)
        {
            Transform newHerb = Instantiate(prefab.PrefabReference).transform;

            newHerb.position = point.point + prefab.Offset;
            if (prefab.ConfineToSlope == false)
                newHerb.rotation = Quaternion.identity;
            else
                newHerb.rotation = Quaternion.FromToRotation(transform.up, point.normal) * newHerb.rotation;

            // Random.Range(0, 2) with ints yields 0 or 1, so each axis gets an angle from its
            // variation range with a random sign.
            Vector3 randRot = new Vector3(
                UnityEngine.Random.Range(prefab.RotationVariationX.x, prefab.RotationVariationX.y) *
                (UnityEngine.Random.Range(0, 2) == 1 ? 1 : -1),
                UnityEngine.Random.Range(prefab.RotationVariationY.x, prefab.RotationVariationY.y) *
                (UnityEngine.Random.Range(0, 2) == 1 ? 1 : -1),
                UnityEngine.Random.Range(prefab.RotationVariationZ.x, prefab.RotationVariationZ.y) *
                (UnityEngine.Random.Range(0, 2) == 1 ? 1 : -1));
            newHerb.Rotate(randRot, Space.Self);

            newHerb.localScale *= UnityEngine.Random.Range(prefab.ScaleVariation.x, prefab.ScaleVariation.y);

            // Parenting under the volume is what lets Despawn remove the herb along with the other
            // children.
            newHerb.SetParent(transform);
        }

        /// <summary>
        /// Find returns the first descriptor whose range contains the roll, so a value on a shared
        /// boundary goes to the earlier entry. A roll that no range covers falls back to a
        /// uniformly random descriptor.
        /// </summary>
        private HerbDescriptor VolumeGetNextByChance(float value)
        {
            var val = HerbReferences.Find(x => x.Chance.x <= value && value <= x.Chance.y);
            if (val == null)
                val = HerbReferences[UnityEngine.Random.Range(0, HerbReferences.Count)];
            return val;
        }

        /// <summary>
        /// The ranges are chained by their upper bounds: the first starts at 0, each next one
        /// starts where the previous ends, and the last ends at 1. For example, upper bounds 0.5,
        /// 0.8 and 0.9 become [0,0.5], [0.5,0.8] and [0.8,1]. Chance is a Vector2 value, so it is
        /// copied, edited and written back.
        /// </summary>
        private void VolumeSortChances()
        {
            if (HerbReferences.Count > 1)
            {
                var zeroRef = HerbReferences[0].Chance;
                zeroRef.x = 0;
                HerbReferences[0].Chance = zeroRef;
                for (int i = 1; i < HerbReferences.Count; i++)
                {
                    var currentRef = HerbReferences[i].Chance;
                    currentRef.x = HerbReferences[i-1].Chance.y;
                    HerbReferences[i].Chance = currentRef;
                }

                var lastRef = HerbReferences[HerbReferences.Count - 1].Chance;
                lastRef.y = 1;
                HerbReferences[HerbReferences.Count - 1].Chance = lastRef;
            }
            else if (HerbReferences.Count == 1)
            {
                HerbReferences[0].Chance = new Vector2(0,1);
            }
        }
    }
}
