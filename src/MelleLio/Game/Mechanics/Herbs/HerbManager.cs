/*
 * A lazily found singleton serves as the scene-wide access point for herb spawning. It exposes the
 * layer mask and the maximum slope that each HerbVolume reads. Its editor buttons regenerate or
 * clear every HerbVolume and reparent child objects onto the terrain beneath them.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Herbs
{
    public class HerbManager : MonoBehaviour
    {
        private static HerbManager instance;

        #region Singleton

        /// <summary>
        /// The scene object is looked up on first access and cached, and the lookup repeats while
        /// the cache is null.
        /// </summary>
        public static HerbManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<HerbManager>();
                }

                return instance;
            }
        }

        #endregion

        [Title("Herb Spawner - Manager")]
        [SerializeField]
        private LayerMask herbSpawnLayers;

        [SerializeField]
        private float maxSlope = 30f;
        public LayerMask HerbSpawnLayers => herbSpawnLayers;
        public float MaxSlope => maxSlope;

        [Button]
        public void SortByTerrain()
        {
            // The loop runs backwards because SetParent moves a child out of this transform, which
            // would shift later indices in a forward loop.
            for (int i = this.transform.childCount - 1; i >= 0; i--)
            {
                var child = this.transform.GetChild(i);
                // The ray starts 1000 units above the child and travels 2000 units straight down,
                // filtered by herbSpawnLayers.
                if (Physics.Raycast(child.position + Vector3.up * 1000, Vector3.down,
                        out var herbRaycastHit, 2000, herbSpawnLayers))
                {
                    if (herbRaycastHit.transform.GetComponentInChildren<Terrain>() != null)
                        child.SetParent(herbRaycastHit.transform);
                }
            }
        }

        [Button]
        public void SpawnAll()
        {
            foreach (var volume in FindObjectsOfType<HerbVolume>())
            {
                volume.Despawn();
                volume.Spawn();
            }
        }

        [Button]
        public void DespawnAll()
        {
            foreach (var volume in FindObjectsOfType<HerbVolume>())
            {
                volume.Despawn();
            }
        }
    }
}
