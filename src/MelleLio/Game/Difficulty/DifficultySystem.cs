/*
 * Keeps the active difficulty profile and a map of per-id overrides, and answers value lookups by
 * id. A profile is chosen from the serialized bundle by index or by reference. On load, the saved
 * index and overrides from the "core" save container replace the current state.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using MelleLio.Engine.Saves;

namespace MelleLio.Game.Difficulty
{
    public class DifficultySystem : MonoBehaviour, ISaveable
    {
        private static DifficultySystem instance;
        /// <summary>
        /// Finds the component in the scene on first use and caches it. The result stays null if no
        /// such component exists.
        /// </summary>
        public static DifficultySystem Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<DifficultySystem>();
                }
                return instance;
            }
        }

        [SerializeField] private DifficultyBundle profilesBundle;

        public DifficultyBundle ProfilesBundle { get { return profilesBundle; } }
        public DifficultyProfile CurrentProfile { get; set; }
        public Dictionary<string, float> PropertyOverrides { get; set; }

        public void SetDifficultyProfile( int difficultyIndex )
        {
            // An out-of-range index snaps to the nearest valid one; for example, 7 with three
            // profiles selects index 2. The bundle must hold at least one profile.
            difficultyIndex = Mathf.Clamp(difficultyIndex, 0, ProfilesBundle.DifficultyProfiles.Count - 1);
            CurrentProfile = ProfilesBundle.DifficultyProfiles[difficultyIndex];
        }

        public void SetDifficultyProfile(DifficultyProfile profileReference)
        {
            CurrentProfile = profileReference;
        }

        public float GetDifficultyProperty( string id )
        {
            if(CurrentProfile == null)
            {
                // With no profile chosen yet, the first profile in the bundle is used. This also
                // requires a non-empty list.
                FallbackProfiles();
            }

            if(PropertyOverrides == null)
            {
                PropertyOverrides = new Dictionary<string, float>();
            }

            // An override for the id takes precedence over the profile's own value.
            if (PropertyOverrides.ContainsKey(id)) return PropertyOverrides[id];
            // List.Find returns the first prop whose id matches, so any later duplicate is
            // ignored.
            var prop = CurrentProfile.DifficultyProps.Find( x => x.Id == id);
            if (prop != null) return prop.GetValue();
            // An unknown id yields 1, which leaves a value unchanged when the result is used as a
            // multiplier.
            return 1;
        }

        private void FallbackProfiles()
        {
            CurrentProfile = profilesBundle.DifficultyProfiles[0];
        }

        void ISaveable.OnGameLoaded()
        {
            var container = SaveManager.Instance.ReadContainer("core");
            if (container != null)
            {
                SetDifficultyProfile(container.GetEntry<int>("core_difficulty"));
                PropertyOverrides = container.GetEntry<Dictionary<string, float>>("core_difficulty_overrides");
                // Keeps the map non-null when the save has no overrides entry.
                if (PropertyOverrides == null) PropertyOverrides = new Dictionary<string, float>();
            }
        }

        void ISaveable.OnGameSaving()
        {
        }

        
    }
}
