/*
 * Fills nearby interactable containers with items. Each container is a LootVolumeChild that Spawn
 * hands one item to and then removes, so a container receives at most one item from the list.
 * Spawn places persistent items first and then a shuffled share of the random items, matching each
 * item's backpack category to the containers' allow flags. A saved flag stops a volume from
 * spawning again after load. The GetInstances editor button collects containers within radius from
 * all loaded scenes and sets their allow flags from their names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MelleLio.Engine.Saves;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace MelleLio.Game.Mechanics.Loot
{
    public class LootVolume : MonoBehaviour, ISaveable
    {
        /// <summary>
        /// This is the sphere radius used by GetInstances to collect containers and by the gizmo.
        /// </summary>
        [SerializeField] private float radius;
        [SerializeField] private List<LootVolumeSpawnDescriptor> randomItems;
        [SerializeField] private List<EquipmentItemStack> persistentItems;

        /// <summary>
        /// These are the containers still available for loot; Spawn consumes entries as it places
        /// items, so the list empties during play.
        /// </summary>
        [Space]
        [SerializeField]
        [ListDrawerSettings(HideAddButton = true)]
        private List<LootVolumeChild> targetChilds;

        /// <summary>
        /// This is the share of randomItems used, and the count is truncated, so 7 entries at 0.5
        /// yield 3.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f)]
        private float randomItemsSpawnRatio = 1f;

        [Space]
        [SerializeField] private string difficultyPropMaxSpawningMultiplier;

        [Serializable]
        public class LootVolumeSpawnDescriptor
        {
            public EquipmentItem itemReference;
            public int itemCount = 1;
        }

        /// <summary>
        /// It is persisted under the key hs and is set when Spawn finishes or runs out of
        /// containers.
        /// </summary>
        private bool HasSpawned { get; set; }
        
        public IEnumerator Spawn()
        {
            // This early exit does not set HasSpawned, so a save made afterwards still records
            // false.
            if (targetChilds.Count == 0)
            {
                yield break;
            }

            // Sorting on a random key per entry shuffles the list, so the first spawnCount entries
            // form a random subset.
            randomItems = randomItems.OrderBy(x => Random.Range(0, 9999)).ToList();

            for (int i = 0; i < persistentItems.Count; i++)
            {
                // Items whose category is None are skipped entirely.
                if (persistentItems[i].ItemReference.backpackDisplayCategory == EquipmentItem.BackpackCategory.None)
                {
                    continue;
                }

                // Spawn waits for one frame end per item entry, which spreads placement over
                // several frames.
                yield return new WaitForEndOfFrame();
                for (int z = 0; z < persistentItems[i].Count; z++)
                {
                    // This is checked per unit because every placement removes a container; once
                    // none remain, the run ends and counts as spawned.
                    if (targetChilds.Count == 0)
                    {
                        HasSpawned = true;
                        yield break;
                    }

                    // Each unit gets its own runtime item and its own container.
                    var child = GetStorageByChance(persistentItems[i].ItemReference.backpackDisplayCategory);
                    EquipmentItemRuntime item  = new EquipmentItemRuntime(persistentItems[i].ItemReference);
                    child.TargetInteractionEntity.InteractableInstance.GetComponent<ILootVolumeChild>()
                        .OnLootSpawning(item);
                }
            }

            var spawnCount = (int)(randomItems.Count * randomItemsSpawnRatio);
            for (int i = 0; i < Mathf.Min(spawnCount, randomItems.Count); i++)
            {
                if (randomItems[i].itemReference.backpackDisplayCategory == EquipmentItem.BackpackCategory.None)
                {
                    continue;
                }

                yield return new WaitForEndOfFrame();
                for (int z = 0; z < randomItems[i].itemCount; z++)
                {
                    if (targetChilds.Count == 0)
                    {
                        HasSpawned = true;
                        yield break;
                    }
                    
                    var child = GetStorageByChance(randomItems[i].itemReference.backpackDisplayCategory);
                    EquipmentItemRuntime item  = new EquipmentItemRuntime(randomItems[i].itemReference);
                    child.TargetInteractionEntity.InteractableInstance.GetComponent<ILootVolumeChild>()
                        .OnLootSpawning(item);
                }
            }
            
            HasSpawned = true;
        }

        private LootVolumeChild GetStorageByChance(EquipmentItem.BackpackCategory category)
        {
            // Craft and Woods count as generic, and any category outside Food, FirstAid and Tool
            // also falls back to generic.
            var genericPlaces = category == EquipmentItem.BackpackCategory.Craft ||
                                category == EquipmentItem.BackpackCategory.Woods;
            var foodPlaces = category == EquipmentItem.BackpackCategory.Food;
            var firstAidPlaces = category == EquipmentItem.BackpackCategory.FirstAid;
            var toolPlaces = category == EquipmentItem.BackpackCategory.Tool;
            if (!genericPlaces && !foodPlaces && !toolPlaces && !firstAidPlaces) genericPlaces = true;

            List<LootVolumeChild> targetChildsParsed = new List<LootVolumeChild>();
            // A container qualifies if any of its allow flags matches the item's place type, and
            // if none qualifies, every remaining container is eligible. For example, a Food item
            // with only storage and medical children picks a storage child, since storage allows
            // food.
            targetChildsParsed = targetChilds.FindAll(x =>
                (x.AllowFood && foodPlaces) || (x.AllowFirstAid && firstAidPlaces) || (x.AllowGenerics && genericPlaces) ||
                (x.AllowTools && toolPlaces));
            if (targetChildsParsed.Count == 0)
            {
                targetChildsParsed = targetChilds;
            }

            var rand = Random.Range(0, targetChildsParsed.Count);
            var child = targetChildsParsed[rand];

            // Removing the chosen container means it never receives a second item from this list.
            targetChilds.Remove(child);

            return child;
        }
        
        /// <summary>
        /// This spawns when ReadContainer gives null or the hs entry is false, so both a fresh game
        /// and an unfinished volume spawn.
        /// </summary>
        void ISaveable.OnGameLoaded()
        {
            // The key joins the transform's id with the object's name after the regex strips the
            // matched characters. OnGameSaving builds the same key, so renaming the object changes
            // it.
            var container =
                SaveManager.Instance.ReadContainer(
                    $"{transform.GetIdOfTransform()}_Loot_{Regex.Replace(transform.name, "[\\s-\\+\\(\\)_]", "")}");

            if (container is null || !container.GetEntry<bool>("hs"))
            {
                StartCoroutine(Spawn());
            }
        }

        void ISaveable.OnGameSaving()
        {
            var container =
                new SaveContainer(
                    $"{transform.GetIdOfTransform()}_Loot_{Regex.Replace(transform.name, "[\\s-\\+\\(\\)_]", "")}");
            container.SetEntry("hs", HasSpawned);

            SaveManager.Instance.UpdateSave(container);
        }

        /// <summary>
        /// This editor helper syncs targetChilds with the ILootVolumeChild objects now inside
        /// radius. New ones are appended with default flags, vanished ones are removed and existing
        /// entries keep their data. Afterwards the name rules overwrite the flags of matching
        /// entries.
        /// </summary>
        [Button("Get Loot Listeners in volume")]
        private void GetInstances()
        {
            Debug.Log($"Fetching loot targets in {this.gameObject.scene.name}");
            List<LootVolumeChild> results = new List<LootVolumeChild>();
            foreach (var child in Find<ILootVolumeChild>())
            {
                var childAsChild = child.GetObjectInstance();
                if (childAsChild.name.ToLower().StartsWith("pickable herb") ||
                    childAsChild.name.ToLower().StartsWith("pickable - plank") ||
                    childAsChild.name.ToLower().StartsWith("pickable - map"))
                    continue;
                // The comparison is strict, so an object exactly at radius is left out.
                if (Vector3.Distance(childAsChild.transform.position, this.transform.position) < radius)
                    results.Add(new LootVolumeChild(childAsChild, childAsChild.GetComponent<InteractionEntity>()));
            }

            foreach (var child in results)
            {
                if (targetChilds.Any(x => x.TargetGameObject == child.TargetGameObject))
                {
                    continue;
                }

                targetChilds.Add(child);
            }

            // The loop runs backwards so that RemoveAt does not shift entries still to be checked.
            for (int i = targetChilds.Count - 1; i >= 0; i--)
            {
                if (results.Any(x => x.TargetGameObject == targetChilds[i].TargetGameObject))
                    continue;
                
                targetChilds.RemoveAt(i);
            }
            
            // Later calls win for names that match several keywords: "Medical Storage" gets the
            // storage flags and then the medical ones, which leave only first aid on before the
            // Prop Interiors rule.
            SetByName("pickable", true, true, true, true);
            SetByName("storage", true, true, false, true);
            SetByName("refrigerator", false, true, false, false);
            SetByName("medical", false, false, true, false);
            SetByName("icebox", false, true, false, false);
        }

        /// <summary>
        /// A case-insensitive substring match on each container's name decides which entries
        /// change, and all four flags are overwritten.
        /// </summary>
        [Button]
        private void SetByName(string name, bool tools, bool food, bool firstaid, bool generic)
        {
            foreach (var child in targetChilds)
            {
                if (child.TargetGameObject.name.ToLower().Contains(name.ToLower()))
                {
                    child.AllowTools = tools;
                    child.AllowFood = food;
                    child.AllowFirstAid = firstaid;
                    child.AllowGenerics = generic;

                    // Single-item containers under a parent whose name starts with "Prop
                    // Interiors" never take food or first aid.
                    if (!child.MultiObjectSpawning)
                    {
                        if (child.TargetGameObject.transform.parent.name.StartsWith("Prop Interiors"))
                        {
                            child.AllowFood = false;
                            child.AllowFirstAid = false;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Collects every T component under the active root objects of every loaded scene;
        /// GetComponentsInChildren without arguments skips inactive children.
        /// </summary>
        private static List<T> Find<T>()
        {
            List<T> result = new List<T>();

            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                if (!SceneManager.GetSceneAt(i).isLoaded)
                    continue;

                foreach (var rootGameObject in SceneManager.GetSceneAt(i).GetRootGameObjects())
                {
                    if (!rootGameObject.activeSelf)
                        continue;

                    foreach (var entity in rootGameObject.GetComponentsInChildren<T>())
                        result.Add(entity);
                }
            }

            return result;
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = new Color(0, 1, 1, 0.3f);
            Gizmos.DrawSphere(transform.position, radius);
        }

        /// <summary>
        /// When the volume is selected, each current container is marked with a small magenta
        /// sphere.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.magenta;
            foreach (var child in targetChilds)
            {
                Gizmos.DrawSphere(child.TargetGameObject.transform.position, 0.2f);
            }
        }
    }

    /// <summary>
    /// Describes one container candidate: the scene object, its InteractionEntity used to reach the
    /// ILootVolumeChild receiver, and flags for which item place types it accepts.
    /// </summary>
    [Serializable]
    public class LootVolumeChild
    {
        
        [SerializeField] private GameObject targetGameObject;
        [SerializeField] private InteractionEntity targetInteractionEntity;

        [SerializeField] private bool allowGenerics;
        [SerializeField] private bool allowFood;
        [SerializeField] private bool allowFirstAid;
        [SerializeField] private bool allowTools;

        /// <summary>
        /// OnGUIMultiSpawner sets this to true only for containers whose InteractionLogic is a
        /// Storage. The value decides whether the inspector shows spawnItemList or spawnItem, and
        /// whether SetByName's Prop Interiors rule applies.
        /// </summary>
        [SerializeField]
        [OnInspectorGUI("OnGUIMultiSpawner", true)]
        private bool allowLootSpawningMultiple = true;
        [SerializeField]
        [ShowIf("allowLootSpawningMultiple", true)]
        private List<EquipmentItemStack> spawnItemList;
        
        [SerializeField]
        [HideIf("allowLootSpawningMultiple", true)]
        private EquipmentItem spawnItem;


        public GameObject TargetGameObject => targetGameObject;
        public InteractionEntity TargetInteractionEntity => targetInteractionEntity;

        public bool MultiObjectSpawning => allowLootSpawningMultiple;
        public EquipmentItem SpawnItem => spawnItem;

        public List<EquipmentItemStack> SpawnItemList
        {
            get => spawnItemList;
            set => spawnItemList = value;
        }

        public bool AllowFirstAid
        {
            get => allowFirstAid;
            set => allowFirstAid = value;
        }

        public bool AllowGenerics
        {
            get => allowGenerics;
            set => allowGenerics = value;
        }

        public bool AllowFood
        {
            get => allowFood;
            set => allowFood = value;
        }

        public bool AllowTools
        {
            get => allowTools;
            set => allowTools = value;
        }

        public LootVolumeChild(GameObject targetGameObject, InteractionEntity targetInteractionEntity)
        {
            this.targetGameObject = targetGameObject;
            this.targetInteractionEntity = targetInteractionEntity;
        }

        private void OnGUIMultiSpawner()
        {
            if (targetInteractionEntity.GetComponent<InteractionLogic>() is Storage)
            {
                this.allowLootSpawningMultiple = true;
                return;
            }

            this.allowLootSpawningMultiple = false;
        }
    }

    [Serializable]
    public class LootVolumeEquipmentItem
    {
        [SerializeField]
        [ValueDropdown("ItemDropdownValue")]
        private EquipmentItem item;

        public EquipmentItem Item
        {
            get => item;
            internal set => item = value;
        }

        [SerializeField] public Rarity spawnRarity;

        public enum Rarity
        {
            Common,
            Rare,
            VeryRare
        }
    }
}
