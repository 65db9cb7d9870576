/*
 * Groups equipment items into journal collections and recounts, on request, how many of each
 * collection the survivor's equipment holds. GetCollectibles recomputes the counts from the
 * equipment on every call, and adds to a collection's tracking stat when a recount finds that
 * collection newly complete. The equipment component is cached in OnEnable and must be present
 * before counts are requested.
 */
using MelleLio.Engine;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Game.Survivor.Journal
{
    [Serializable]
    public class SurvivorJournalCollectible
    {
        [SerializeField]
        [DisableInInlineEditors]
        private List<EquipmentItem> itemInstance;

        [SerializeField]
        private string collectibleCollectionId;

        [SerializeField]
        private string collectibleCollectionString;

        [SerializeField]
        private string onCollectedAllTrackingStat;

        public List<EquipmentItem> Items
        {
            get
            {
                return itemInstance;
            }
        }

        public string CollectibleCollectionId
        {
            get
            {
                return collectibleCollectionId;
            }
        }

        public string CollectibleCollectionString
        {
            get
            {
                return collectibleCollectionString;
            }
        }

        public string OnCollectedAllTrackingStat
        {
            get
            {
                return onCollectedAllTrackingStat;
            }
        }

        /// <summary>
        /// Only SurvivorJournal.GetCollectibles sets this, so it stays 0 until the first recount.
        /// </summary>
        public int Collected { get; internal set; }

        public int Total
        {
            get
            {
                return Items.Count;
            }
        }
    }

    [HideMonoScript]
    public class SurvivorJournal : MonoBehaviour
    {
        [SerializeField]
        [OnInspectorGUI("DrawTitle", false)]
        private List<SurvivorJournalCollectible> collectibles;

        private List<SurvivorJournalCollectible> Collectibles
        {
            get
            {
                return collectibles;
            }
        }

        private SurvivorEquipment SurvivorEquipmentInstance { get; set; }

        private void OnEnable()
        {
            if (SurvivorEquipmentInstance == null)
            {
                SurvivorEquipmentInstance = GetComponent<SurvivorEquipment>();
            }
        }

        public List<SurvivorJournalCollectible> GetCollectibles()
        {
            foreach (SurvivorJournalCollectible collectible in Collectibles)
            {
                // Kept to catch the moment a set becomes complete. With 3 items, a previous count
                // of 2 and all 3 now held, the third increment reaches Total while the previous
                // count was below it, so the stat is added once; the next call sees a previous
                // count of 3 and adds nothing. Because Collected starts at 0, the first recount
                // treats a set that is already complete as newly completed.
                int previousCollected = collectible.Collected;
                collectible.Collected = 0;
                foreach (EquipmentItem item in collectible.Items)
                {
                    if (SurvivorEquipmentInstance.ContainsItem(item, 1f))
                    {
                        collectible.Collected++;
                        // An empty stat id skips tracking.
                        if (collectible.OnCollectedAllTrackingStat != string.Empty && collectible.Collected >= collectible.Total && previousCollected < collectible.Total)
                        {
                            SessionManager.Instance.StatsAddValue(collectible.OnCollectedAllTrackingStat, 1);
                        }
                    }
                }
            }
            return Collectibles;
        }

        public List<SessionTrackerProp> GetStatsList()
        {
            // Filters the session's runtime stats down to the ones marked visible.
            return SessionManager.Instance.TrackingStatsRuntime.FindAll((SessionTrackerProp x) => x.StatIsVisible);
        }
    }
}
