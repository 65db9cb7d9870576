/*
 * Keeps a singleton registry of loot volumes and starts spawning in all of them at once. Volumes
 * add and remove themselves through RegisterVolume and DeregisterVolume, and duplicates are
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Loot
{
    public class LootManager : MonoBehaviour
    {
        private static LootManager instance;
        public static LootManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<LootManager>();
                }
                return instance;
            }
        }

        /// <summary>
        /// This list stays null until the first RegisterVolume call.
        /// </summary>
        public List<LootVolume> LootVolumes { get; set; }

        public void LootSpawn()
        {
            // Each coroutine is started on its own volume, so it runs under that volume's
            // MonoBehaviour.
            LootVolumes.ForEach(x => x.StartCoroutine(x.Spawn()));
        }
        
        public void RegisterVolume(LootVolume instance)
        {
            if (LootVolumes == null)
            {
                LootVolumes = new List<LootVolume>();
            }    
            
            if (LootVolumes.Contains(instance))
            {
                return;
            }
            
            LootVolumes.Add(instance);
        }
        
        public void DeregisterVolume(LootVolume instance)
        {
            if (LootVolumes == null || !LootVolumes.Contains(instance))
            {
                return;
            }
            
            LootVolumes.Remove(instance);
        }
    }
}
