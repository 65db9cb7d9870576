/*
 * Tracks one map location's progress from Hidden to Discovered to Revealed and reports each step
 * to session stats and quests. On enable it resets its live state to the inspector default and
 * registers with the SurvivorMapping singleton. It also subscribes to loot notifications from the
 * SurvivorEquipment component on that singleton, for the items that can still advance it. When
 * such an item is looted, the callback unsubscribes for that item and advances the state through
 * Discover and Reveal, each of which moves only one step forward. Radii, icons and tracker names
 * are inspector data exposed through read-only properties.
 */
using MelleLio.Engine;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.UI;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace MelleLio.Game.Survivor.Mapping
{
    /// <summary>
    /// Serializable pairing of an equipment item with a map sprite, edited in the inspector as
    /// plain data.
    /// </summary>
    [System.Serializable]
    public class SurvivorMappingMap
    {
        public EquipmentItem itemReference;
        public Sprite mapSprite;
    }
    public class SurvivorMappingLocation : MonoBehaviour, IEquipmentLootListener
    {
        public enum LocationState
        {
            Hidden,
            Discovered,
            Revealed,
            /// <summary>
            /// Alias: Undiscovered has the same underlying value as Hidden, so the two compare
            /// equal.
            /// </summary>
            Undiscovered = Hidden
        }

        [Title("Mapping Location")]

        [SerializeField] private string locationId;
        public string LocationId => locationId;
        [SerializeField] private string locationName;
        public string LocationName => locationName;

        [SerializeField] private LocationState locationDefaultStatus;
        /// <summary>
        /// Returns the inspector default, not the live state; ActualLocationStatus holds the
        /// runtime value.
        /// </summary>
        public LocationState LocationStatus => locationDefaultStatus;

        [SerializeField] private EquipmentItem mapPiece;
        public EquipmentItem MapPiece => mapPiece;

        [SerializeField] public float locationMappingExtraRadius;

        public string proximityDialogueEffect;


        /// <summary>
        /// Odin's MinValue is bound to locationRevealRadius, so in the inspector the discover
        /// radius cannot be set below the reveal radius (defaults 30 and 20).
        /// </summary>
        [SerializeField]
        [MinValue("$locationRevealRadius")]
        private float locationDiscoverRadius = 30f;
        public float LocationDiscoverRadius => locationDiscoverRadius;
        [SerializeField]
        private float locationRevealRadius = 20f;
        public float LocationRevealRadius => locationRevealRadius;


        [SerializeField]
        private bool locationSurveyAllowed = true;
        public bool LocationSurveyAllowed => locationSurveyAllowed;

        [Header("Gameplay Tracking Settings")]

        [SerializeField] private string sessionTrackerOnReveal;
        public string SessionTrackerOnReveal => sessionTrackerOnReveal;
        [SerializeField] private string sessionTrackerOnDiscover;
        public string SessionTrackerOnDiscover => sessionTrackerOnDiscover;
        [SerializeField] private string questTrackingTriggerOnDiscover;
        [SerializeField] private string questTrackingTriggerOnReveal;

        [Header("Icon Settings")]

        [SerializeField] private Sprite iconDiscovered;
        public Sprite IconDiscovered => iconDiscovered;
        [SerializeField] private Color iconDiscoveredTint = Color.white;
        public Color IconDiscoveredTint => iconDiscoveredTint;
        [SerializeField] private Sprite iconVisited;
        public Sprite IconVisited => iconVisited;

        [SerializeField]
        private Color iconVisitedTint = Color.white;
        public Color IconVisitedTint => iconVisitedTint;

        [Header("Revealing by item")]

        [SerializeField] List<EquipmentItem> revealingItemList;
        public List<EquipmentItem> RevealingItemList => revealingItemList;

        [SerializeField] List<EquipmentItem> discoveringItemList;
        public List<EquipmentItem> DiscoveringItemList => discoveringItemList;

        [SerializeField] bool hideLabel;
        public bool HideLabel { get => hideLabel; set => hideLabel = value; }

        /// <summary>
        /// Live state, shown read-only in the inspector; set from the default on every enable and
        /// advanced only by Discover and Reveal.
        /// </summary>
        [Title("Dbg", HorizontalLine = false)]
        [ShowInInspector, ReadOnly] public LocationState ActualLocationStatus { get; set; }

        public void OnEnable()
        {
            // Resets to the default each time the component is enabled, so progress made before a
            // disable is not kept by this component.
            ActualLocationStatus = LocationStatus;

            SurvivorMapping.Instance.OnRegisterMapLocation(this);

            SurvivorEquipment _equipmentSystem = SurvivorMapping.Instance.GetComponent<SurvivorEquipment>();

            // Subscriptions depend on what can still change: a Revealed location listens for
            // nothing, a Discovered one only for revealing items, and a Hidden one for both lists.
            // For example, a default of Discovered registers only RevealingItemList.
            if (ActualLocationStatus != LocationState.Revealed)
            {
                RevealingItemList.ForEach(x => _equipmentSystem.RegisterLootNotifyListener(this, x));
            }

            if (ActualLocationStatus == LocationState.Hidden)
            {
                DiscoveringItemList.ForEach(x => _equipmentSystem.RegisterLootNotifyListener(this, x));
            }
        }

        public void OnDisable()
        {
            // Returns early when the singleton is gone; in that case nothing is unregistered.
            if (SurvivorMapping.Instance == null)
            {
                return;
            }

            SurvivorMapping.Instance.OnUnregisterMapLocation(this);

            SurvivorMapping.Instance.GetComponent<SurvivorEquipment>().UnregisterLootNotifyListener(this);
        }

        public void Reveal()
        {
            // Reveal only advances from Discovered, so a Hidden location must be discovered first,
            // and repeated calls do nothing.
            if (ActualLocationStatus != LocationState.Discovered)
                return;

            ActualLocationStatus = LocationState.Revealed;

            // Stat and quest tracking are skipped when their names are the empty string.
            if (SessionTrackerOnReveal != string.Empty)
            {
                SessionManager.Instance.StatsAddValue(SessionTrackerOnReveal, 1);
            }

            if(questTrackingTriggerOnReveal != string.Empty)
            {
                QuestManager.Instance.OnObjectiveCustomTriggerTracked(questTrackingTriggerOnReveal);
            }
        }

        public void Discover()
        {
            // Only a Hidden location advances; in any other state the call changes nothing and
            // sends no tracking.
            if (ActualLocationStatus != LocationState.Hidden)
                return;

            ActualLocationStatus = LocationState.Discovered;

            if (SessionTrackerOnDiscover != string.Empty)
            {
                SessionManager.Instance.StatsAddValue(SessionTrackerOnDiscover, 1);
            }

            if (questTrackingTriggerOnDiscover != string.Empty)
            {
                QuestManager.Instance.OnObjectiveCustomTriggerTracked(questTrackingTriggerOnDiscover);
            }
        }

        /// <summary>
        /// Loot callback registered in OnEnable. It unregisters this listener for the looted item's
        /// reference first, then advances the state according to which list contains that
        /// reference.
        /// </summary>
        public void OnSurvivorEquipmentLootNotify(EquipmentItemRuntime itemInstance)
        {
            //not using lootcategory of the item but rather its reference

            SurvivorMapping.Instance.GetComponent<SurvivorEquipment>().UnregisterLootNotifyListener(this, itemInstance.Reference);

            // Discover runs first because Reveal ignores a Hidden location; from Hidden this goes
            // straight to Revealed and fires both sets of trackers. If the item is in both lists,
            // the later Discover call finds the location Revealed and does nothing.
            if (RevealingItemList.Contains(itemInstance.Reference))
            {
                Discover();
                Reveal();
            }

            if (DiscoveringItemList.Contains(itemInstance.Reference))
            {
                Discover();
            }
        }

        public void OnDrawGizmos()
        {
            // Editor gizmo: the translucent filled sphere is the reveal radius and the wire sphere
            // is the discover radius.
            Gizmos.color = new Color(1, 0, 1, 0.3f);
            Gizmos.DrawSphere(transform.position, locationRevealRadius);
            Gizmos.DrawWireSphere(transform.position, LocationDiscoverRadius);
        }

        /// <summary>
        /// Editor button that logs every location in the scene sorted by id, skipping ids that
        /// start with "bridge" or "fishhut". Each entry is one line with the localized name between
        /// double asterisks, followed by the id.
        /// </summary>
        [Button]
        public void PrintAllLocations()
        {
            List<SurvivorMappingLocation> locs = GameObject.FindObjectsOfType<SurvivorMappingLocation>().OrderBy(x => x.locationId).ToList();

            List<SurvivorMappingLocation> filteredLocs = locs.FindAll(x => !x.locationId.StartsWith("bridge") && !x.locationId.StartsWith("fishhut"));

            string text = "";

            filteredLocs.ForEach(x => text += "- **" + LocalizationManager.GetString(x.LocationName) + "** - " + x.locationId + "\n");


            Debug.Log(text);
        }
    }
}
