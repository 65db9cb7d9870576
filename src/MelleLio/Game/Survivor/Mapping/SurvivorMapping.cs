/*
 * Tracks map locations for the survivor and moves each one from undiscovered to discovered to
 * revealed, showing notifications and saving both location states and map pin positions. Locations
 * are added through OnRegisterMapLocation, which also subscribes to loot notifications for the
 * items tied to them, and any loot notification re-checks every location's items. A coroutine
 * started in OnEnable walks the registered locations and discovers or reveals them by distance.
 * Revealing requires the location to be discovered already and its map piece to be held, so
 * discovery must come first. Component references are cached in OnEnable before registration or
 * the proximity loop uses them.
 */
using MelleLio.Engine;
using MelleLio.Engine.Localization;
using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor.Effects;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Skills;
using MelleLio.UI.Globals;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelleLio.Game.Survivor.Mapping
{
    public class SurvivorMapping : MonoBehaviour, IEquipmentLootListener, ISaveable
    {
        [TitleAttribute("Survivor Mapping")]
        [SerializeField]
        private List<EquipmentItem> compassItems;

        [SerializeField]
        private List<SurvivorMappingMap> maps;

        [SerializeField]
        private Vector2 mapBounds;

        [TitleAttribute("Wellbeing Integration")]
        [SerializeField]
        private WellbeingAction wellbeingOnRevealLocation;

        [TitleAttribute("Localization Integration")]
        [SerializeField]
        private string locationRevealFormatLocaleId;

        [SerializeField]
        private string locationDiscoveredFormatLocaleId;

        [TitleAttribute("Tracking Integration")]
        [SerializeField]
        private string trackingOnLocationDiscovered;

        /// <summary>
        /// Holds one color per pushpin, and its count sets how many pin positions Pins holds and
        /// saves.
        /// </summary>
        [SerializeField]
        public List<Color> pushpinInstances;

        [SerializeField]
        public EquipmentItem pushpinReference;

        private static SurvivorMapping instance;

        /// <summary>
        /// Finds the scene instance on first use and caches it after that lookup.
        /// </summary>
        public static SurvivorMapping Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<SurvivorMapping>();
                }
                return instance;
            }
        }

        public List<EquipmentItem> CompassItems
        {
            get
            {
                return compassItems;
            }
        }

        public List<SurvivorMappingMap> Maps
        {
            get
            {
                return maps;
            }
        }

        public Vector2 MapBounds
        {
            get
            {
                return mapBounds;
            }
        }

        public List<SurvivorMappingLocation> LocationInstances { get; private set; }

        public SurvivorEquipment SurvivorEquipmentInstance { get; private set; }

        public SurvivorSkills SurvivorSkillsInstance { get; private set; }

        public SurvivorHealth SurvivorHealthInstance { get; set; }

        public WellbeingAction WellbeingOnRevealLocation
        {
            get
            {
                return wellbeingOnRevealLocation;
            }
            set
            {
                wellbeingOnRevealLocation = value;
            }
        }

        /// <summary>
        /// Pin positions, one per pushpin color and index-aligned with pushpinInstances; they are
        /// reset to zeros on enable and filled from the save on load.
        /// </summary>
        public List<Vector2> Pins { get; private set; }

        /// <summary>
        /// Incremented on each discover or reveal that goes through; it can also be set publicly.
        /// </summary>
        public int InterfacePings { get; set; }

        /// <summary>
        /// When false, discover and reveal still happen but show no heads-up notification.
        /// </summary>
        public bool logMapping { get; set; } = true;

        private void OnEnable()
        {
            if (SurvivorEquipmentInstance == null)
            {
                SurvivorEquipmentInstance = GetComponent<SurvivorEquipment>();
            }
            if (LocationInstances == null)
            {
                LocationInstances = new List<SurvivorMappingLocation>();
            }
            if (SurvivorHealthInstance == null)
            {
                SurvivorHealthInstance = GetComponent<SurvivorHealth>();
            }
            if (SurvivorSkillsInstance == null)
            {
                SurvivorSkillsInstance = GetComponent<SurvivorSkills>();
            }
            // Rebuilt on every enable, so if the component is re-enabled after a load, the loaded
            // pins are replaced by zeros.
            Pins = new List<Vector2>();
            for (int i = 0; i < pushpinInstances.Count; i++)
            {
                Pins.Add(Vector2.zero);
            }
            // Each enable starts another proximity coroutine.
            StartCoroutine(CheckRevealingProximity());
        }

        public bool HasCompass()
        {
            return CompassItems.Any((EquipmentItem x) =>
            {
                return SurvivorEquipmentInstance.ContainsItem(x, 1f);
            });
        }

        public SurvivorMappingMap GetCurrentMap()
        {
            SurvivorMappingMap result = null;
            // The last map whose item is held wins, and a map with no item always matches. With
            // maps [base (no item), A, B] and only A held, A is returned; if none match, the
            // result is null.
            for (int i = 0; i < maps.Count; i++)
            {
                if (maps[i].itemReference == null || SurvivorEquipmentInstance.ContainsItem(maps[i].itemReference, 1f))
                {
                    result = maps[i];
                }
            }
            return result;
        }

        public void OnRegisterMapLocation(SurvivorMappingLocation instance)
        {
            // Duplicate registrations are ignored so loot listeners are not added twice.
            if (LocationInstances.Contains(instance))
            {
                return;
            }
            LocationInstances.Add(instance);
            foreach (EquipmentItem item in instance.DiscoveringItemList)
            {
                SurvivorEquipmentInstance.RegisterLootNotifyListener(this, item, false);
            }
            foreach (EquipmentItem item2 in instance.RevealingItemList)
            {
                SurvivorEquipmentInstance.RegisterLootNotifyListener(this, item2, false);
            }
            if (instance.MapPiece != null)
            {
                SurvivorEquipmentInstance.RegisterLootNotifyListener(this, instance.MapPiece, false);
            }
            // Checks items that are already held, so a location registered after its items were
            // looted still updates.
            CheckRevealingItems(instance);
        }

        public void OnUnregisterMapLocation(SurvivorMappingLocation instance)
        {
            LocationInstances.Remove(instance);
        }

        public void LocationDiscover(string locationId, bool bypassRequirements = false)
        {
            if (string.IsNullOrEmpty(locationId))
            {
                return;
            }
            SurvivorMappingLocation survivorMappingLocation = LocationInstances.Find((SurvivorMappingLocation x) =>
            {
                return x.LocationId == locationId;
            });
            if (survivorMappingLocation == null)
            {
                return;
            }
            LocationDiscover(survivorMappingLocation, bypassRequirements);
        }

        public void LocationDiscover(SurvivorMappingLocation location, bool bypassRequirements = false)
        {
            // A location that is already discovered or revealed returns early with no notification
            // or ping.
            if (location.ActualLocationStatus == SurvivorMappingLocation.LocationState.Revealed || location.ActualLocationStatus == SurvivorMappingLocation.LocationState.Discovered)
            {
                return;
            }
            location.Discover();
            string @string = LocalizationManager.GetString(locationDiscoveredFormatLocaleId);
            string string2 = LocalizationManager.GetString(location.LocationName);
            if (logMapping && !string.IsNullOrEmpty(string2))
            {
                // The localized name only decides whether to notify; the message itself is
                // formatted with "?" in place of the name.
                UIHeadsUpNotification.Instance.ShowHeadsUpNotification(string.Format(@string, "?"), "");
            }
            InterfacePings++;
        }

        public void LocationReveal(string locationId, bool bypassRequirements = false)
        {
            if (string.IsNullOrEmpty(locationId))
            {
                return;
            }
            SurvivorMappingLocation survivorMappingLocation = LocationInstances.Find((SurvivorMappingLocation x) =>
            {
                return x.LocationId == locationId;
            });
            if (survivorMappingLocation == null)
            {
                return;
            }
            LocationReveal(survivorMappingLocation, bypassRequirements);
        }

        public void LocationReveal(SurvivorMappingLocation location, bool bypassRequirements = false)
        {
            // Returns early for a location that is still undiscovered or already revealed.
            if (location.ActualLocationStatus == SurvivorMappingLocation.LocationState.Revealed || location.ActualLocationStatus == SurvivorMappingLocation.LocationState.Undiscovered)
            {
                return;
            }
            // The proximity dialogue plays before the map-piece check. A discovered location
            // without its map piece therefore replays the dialogue on every call, including each
            // proximity pass made inside the reveal radius.
            GetComponent<SurvivorEffects>().PlayEffect(location.proximityDialogueEffect);
            if (!SurvivorEquipmentInstance.ContainsItem(location.MapPiece, 1f))
            {
                return;
            }
            location.Reveal();
            SurvivorHealthInstance.OnWellbeingEffect(WellbeingOnRevealLocation);
            string @string = LocalizationManager.GetString(locationRevealFormatLocaleId);
            string string2 = LocalizationManager.GetString(location.LocationName);
            if (logMapping && !string.IsNullOrEmpty(string2))
            {
                UIHeadsUpNotification.Instance.ShowHeadsUpNotification(string.Format(@string, string2), "");
            }
            // The trackingOnLocationDiscovered stat is counted here, once per reveal.
            SessionManager.Instance.StatsAddValue(trackingOnLocationDiscovered, 1);
            InterfacePings++;
        }

        private void CheckRevealingItems(SurvivorMappingLocation location)
        {
            // Reveal is tried before discover. When an undiscovered location has both kinds of
            // item held, this call only discovers it, and the reveal happens on a later check.
            if (location.RevealingItemList.Any((EquipmentItem x) =>
            {
                return SurvivorEquipmentInstance.ContainsItem(x, 1f);
            }))
            {
                LocationReveal(location, false);
            }
            if (location.DiscoveringItemList.Any((EquipmentItem x) =>
            {
                return SurvivorEquipmentInstance.ContainsItem(x, 1f);
            }))
            {
                LocationDiscover(location, false);
            }
        }

        private IEnumerator CheckRevealingProximity()
        {
            while (enabled)
            {
                // Iterates a copy because locations can register or unregister during the waits;
                // removed ones are skipped below.
                foreach (SurvivorMappingLocation location in LocationInstances.ToList())
                {
                    // Spreads one pass over about three seconds using integer division: 1 location
                    // waits 3 s, 2 or 3 locations wait 1 s each, and 4 or more wait 0 s. The count
                    // is read after each wait, so it follows registrations made in the middle of a
                    // pass.
                    yield return new WaitForSeconds((float)(3 / ((LocationInstances.Count > 0) ? LocationInstances.Count : 1)));
                    if (!LocationInstances.Contains(location))
                    {
                        continue;
                    }
                    float distance = Vector3.Distance(transform.position, location.transform.position);
                    // Within 25 units beyond the discover radius, an undiscovered location
                    // requests the survey tutorial.
                    if (distance < location.LocationDiscoverRadius + 25f && location.ActualLocationStatus == SurvivorMappingLocation.LocationState.Undiscovered)
                    {
                        TutorialWindow.RequestTutorial("tut_survey", false);
                    }
                    // Discover runs before reveal, so a location inside both radii can go from
                    // undiscovered to revealed in one pass.
                    if (distance < location.LocationDiscoverRadius)
                    {
                        LocationDiscover(location, false);
                    }
                    if (distance < location.LocationRevealRadius)
                    {
                        LocationReveal(location, false);
                    }
                }
                // Ends a pass; once the component is disabled, the loop stops at the start of the
                // next pass.
                yield return new WaitForEndOfFrame();
            }
        }

        void IEquipmentLootListener.OnSurvivorEquipmentLootNotify(EquipmentItemRuntime itemInstance)
        {
            // Any loot notification re-checks every location, not just the ones that list the
            // looted item.
            foreach (SurvivorMappingLocation location in LocationInstances)
            {
                CheckRevealingItems(location);
            }
        }

        void ISaveable.OnGameLoaded()
        {
            // Without a saved container, pins and location states keep their current values.
            SaveContainer saveContainer = SaveManager.Instance.ReadContainer("survivorMapping");
            if (saveContainer == null)
            {
                return;
            }
            Pins = new List<Vector2>();
            for (int i = 0; i < pushpinInstances.Count; i++)
            {
                SaveableVector3 entry = saveContainer.GetEntry<SaveableVector3>("p_" + i.ToString());
                // Missing pin entries load as zero, and the cast to Vector2 drops the stored z.
                Pins.Add((entry != null) ? ((Vector2)entry.ToVector3()) : Vector2.zero);
            }
            foreach (SurvivorMappingLocation instance in LocationInstances)
            {
                SurvivorMappingLocation.LocationState entry2 = (SurvivorMappingLocation.LocationState)saveContainer.GetEntry<int>(instance.LocationId);
                // A saved state is applied only when it is not below the location's
                // LocationStatus, compared as ints, so loading never sets the state beneath that
                // value. Only locations registered at load time are restored.
                if ((int)instance.LocationStatus <= (int)entry2)
                {
                    instance.ActualLocationStatus = entry2;
                }
            }
        }

        void ISaveable.OnGameSaving()
        {
            SaveContainer saveContainer = new SaveContainer("survivorMapping");
            for (int i = 0; i < Pins.Count; i++)
            {
                // Pins are stored as vectors with z set to zero, under the keys p_0, p_1 and so
                // on.
                SaveableVector3 value = new SaveableVector3(new Vector3(Pins[i].x, Pins[i].y));
                saveContainer.SetEntry<SaveableVector3>("p_" + i.ToString(), value);
            }
            foreach (SurvivorMappingLocation instance in LocationInstances)
            {
                // Each location's state is keyed by its LocationId, so locations that share an id
                // overwrite one another.
                saveContainer.SetEntry<int>(instance.LocationId, (int)instance.ActualLocationStatus);
            }
            SaveManager.Instance.UpdateSave(saveContainer);
        }
    }
}
