/*
 * Sets up a fresh run or restores a saved one through the save system's load and save callbacks.
 * When the "meta" container's started flag reads false, it seeds the random generator, places the
 * survivor at a random spawn, hands out equipment chosen by difficulty, switches on a random
 * subset of locations, sets the clock and plays a cutscene. When that cutscene ends, its callback
 * applies the starting weather, turns menus and the survivor back on, and queues the starting
 * quests. When a game has already started, loading only restores which random locations are
 * active, and saving writes the started flag and those states back to "meta".
 */
using System.Collections;
using System.Collections.Generic;
using DraleNo.Engine.Utils;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Saves;
using MelleLio.Game.Difficulty;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Playables;

namespace MelleLio.Engine
{
    public class NewgameManager : MonoBehaviour, ICutsceneListener, ISaveable
    {
        [Sirenix.OdinInspector.TitleAttribute("NewGame Manager")]
        [SerializeField]
        private string trackingNewgame;

        public string TrackingNewgame => trackingNewgame;

        [Sirenix.OdinInspector.TitleAttribute("Cutscene")]
        [SerializeField]
        private Cutscene cutscene;

        [Sirenix.OdinInspector.TitleAttribute("Difficulty Settings")]
        public string difficultyPropStartingEquipment = null;
        public string difficultyPropStartingWeather = null;

        [Sirenix.OdinInspector.TitleAttribute("Spawn")]
        public List<NewGameLocation> spawnPositions;
        public List<NewGameEquipmentSet> startingEquipmentVariants;
        public List<GameObject> startingRandomLocations;
        /// <summary>
        /// Upper bound on how many entries of startingRandomLocations are switched on for a new
        /// game; the loop clamps it to the list's size.
        /// </summary>
        [Sirenix.OdinInspector.Indent(2)]
        public int maxRandomLocations;

        public List<Quest> startingQuest;
        public List<Quest> startingQuestTutorial;

        [Sirenix.OdinInspector.TitleAttribute("Environment")]
        public int startingHour;
        public int startingMinute;
        public int startingDay;

        public EnvironmentWeatherClimateProfile startingClimate;
        public List<EnvironmentWeatherConditionProfile> startingConditions;

        void ISaveable.OnGameLoaded()
        {
            var shmMeta = SaveManager.Instance.ReadContainer("meta");
            // Without a meta container nothing is set up or restored.
            if (shmMeta == null)
            {
                return;
            }

            var trackedNgStarted = shmMeta.GetEntry<bool>("ng_started");
            if (trackedNgStarted == false)
            {
                // The seed is the whole number of seconds since startup, and it drives the spawn,
                // location and weather rolls that follow.
                UnityEngine.Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup));
                HandleNewGameSetup();
                HandleNewGameWorld();

                // clear save file
                string savePath = shmMeta.GetEntry<string>("path");
                // The file named by the meta "path" entry is deleted only after the new world has
                // been built.
                SaveManager.Instance.SaveFileDelete(savePath);
            }
            else
            {
                FadeCanvas.Instance.Hide(true);

                // Active flags are restored by index, so the list's order must match the order
                // used when saving.
                for (int i = 0; i < startingRandomLocations.Count; i++)
                {
                    startingRandomLocations[i].SetActive(shmMeta.GetEntry<bool>($"rand_loc_{i}"));
                }

            }
        }

        void ISaveable.OnGameSaving()
        {
            var shmMeta = SaveManager.Instance.ReadContainer("meta");
            if (shmMeta == null)
            {
                return;
            }

            // Marks the game as started so the next load takes the restore branch instead of
            // rebuilding the world.
            shmMeta.SetEntry("ng_started", true);

            for (int i = 0; i < startingRandomLocations.Count; i++)
            {
                shmMeta.SetEntry($"rand_loc_{i}", startingRandomLocations[i].activeSelf);
            }

            SaveManager.Instance.UpdateSave(shmMeta);
        }

        private void HandleNewGameSetup()
        {
            // Menus and the survivor stay off until OnCutsceneOver turns them back on.
            SurvivorCore.Instance.Pause(false);
            Control.Instance.PauseMenuTurnOff();
            Control.Instance.CharacterMenuTurnOff();

            var newgameListeners = GameObjectUtils.FindObjectsOfType<INewgameListener>(false);
            newgameListeners.ForEach(x => x.OnNewgameStarted());

            // Passing this object as listener is what makes OnCutsceneOver run when the cutscene
            // ends.
            CutsceneManager.Instance.PlayCutscene(this.cutscene, this);
            FadeCanvas.Instance.Show(true);

            if (spawnPositions.Count > 0)
            {
                // PlayerPrefs returns 0 for a missing key, so on the first run spawn 0 is treated
                // as the previous one.
                int lastSpawnIndex = PlayerPrefs.GetInt("lastSpawn");

                // The previous spawn is dropped so it cannot be picked twice in a row; with a
                // single spawn nothing is removed. This edits the component's own list.
                bool lastSpawnRemoved = spawnPositions.Count > 1 && lastSpawnIndex < spawnPositions.Count;
                if (lastSpawnRemoved)
                {
                    spawnPositions.RemoveAt(lastSpawnIndex);
                }

                int chosenIndex = UnityEngine.Random.Range(0, spawnPositions.Count);

                // Stores the index in terms of the full list. With four spawns and a previous
                // spawn of 1, the list becomes [0,2,3]; picking 1 selects spawn 2, and 1 + 1 = 2
                // is stored.
                PlayerPrefs.SetInt("lastSpawn", lastSpawnRemoved && chosenIndex >= lastSpawnIndex ? chosenIndex + 1 : chosenIndex);

                NewGameLocation selected = spawnPositions[chosenIndex];

                SurvivorCore.Instance.transform.position = selected.spawnPoint.transform.position;
                SurvivorCore.Instance.transform.rotation = selected.spawnPoint.transform.rotation;
                // The survivor also receives the map item tied to the chosen spawn.
                SurvivorCore.InstanceEquipmentModule.CreateAndAddItem(selected.spawnMapReference, false, false);

            }
        }

        private void HandleNewGameWorld()
        {
            var equipModule = SurvivorCore.InstanceEquipmentModule;

            // The rounded difficulty value picks the variant: 1.6 rounds to 2 and selects the
            // third. A value at or past the end falls back to the first, so at least one variant
            // is required.
            int difficultyPropEquipmentApovancement = Mathf.RoundToInt(DifficultySystem.Instance.GetDifficultyProperty(difficultyPropStartingEquipment));

            var variant = startingEquipmentVariants[0];
            if (difficultyPropEquipmentApovancement < startingEquipmentVariants.Count)
            {
                variant = startingEquipmentVariants[difficultyPropEquipmentApovancement];
            }

            for (int i = 0; i < variant.equipment.Count; i++)
            {
                NewGameEquipmentItem newGameEquimentItem = variant.equipment[i];
                // reference.Count separate runtime items are created for each entry.
                for (int j = 0; j < newGameEquimentItem.reference.Count; j++)
                {
                    var equipmentItemRuntime = equipModule.CreateAndAddItem(newGameEquimentItem.reference.ItemReference, false, false);
                    // Decay is the inverse of the configured condition: a starting condition of
                    // 0.75 gives decay 0.25.
                    equipmentItemRuntime.ActualDecayLevel = 1f - newGameEquimentItem.startingCondition;

                    if (newGameEquimentItem.Equipable() && newGameEquimentItem.equip)
                    {
                        equipModule.Equip(equipmentItemRuntime, equipmentItemRuntime.Reference.EquipmentSlotId);
                    }
                }
            }

            // Every location is switched off first, so the loop below chooses from the full set.
            startingRandomLocations.ForEach(x => x.SetActive(false));
            for (int i = 0; i < Mathf.Min(maxRandomLocations, startingRandomLocations.Count); i++)
            {
                // Choosing only among inactive entries keeps the picks distinct: with five
                // locations and a maximum of two, exactly two end up active.
                var remainingAtLocation = startingRandomLocations.FindAll(x => x.activeSelf == false);
                var chosen = remainingAtLocation[UnityEngine.Random.Range(0, remainingAtLocation.Count)];
                chosen.SetActive(true);
            }

            EnvironmentCore.Instance.CurrentHour = startingHour;
            EnvironmentCore.Instance.CurrentMinute = startingMinute;
            EnvironmentCore.Instance.CurrentDay = startingDay;
        }

        void ICutsceneListener.OnCutsceneOver(PlayableDirector instance)
        {
            // Quests start on their own delay, independently of the weather and menu steps below.
            StartCoroutine(QuestRoutine());

            EnvironmentModuleWeather.Instance.ForceWeatherClimate(startingClimate);

            int setupWeatherHandling = Mathf.RoundToInt(DifficultySystem.Instance.GetDifficultyProperty(difficultyPropStartingWeather));

            // check is random
            if (setupWeatherHandling == -1)
            {
                // A rounded value of -1 draws from the climate's own condition profiles; any other
                // value is used directly as an index into startingConditions.
                int randomWeather = UnityEngine.Random.Range(0, startingClimate.WeatherConditionProfiles.Count);
                var conditionDescriptor = startingClimate.WeatherConditionProfiles[randomWeather];
                EnvironmentModuleWeather.Instance.ForceWeatherCondition(conditionDescriptor.Profile, true);
            }
            else
            {
                EnvironmentModuleWeather.Instance.ForceWeatherCondition(startingConditions[setupWeatherHandling], true);
            }

            Control.Instance.PauseMenuTurnOn();
            Control.Instance.CharacterMenuTurnOn();
            SurvivorCore.Instance.UnPause();
            FadeCanvas.Instance.Hide(false);
        }

        IEnumerator QuestRoutine()
        {
            // WaitForSeconds counts scaled time, so the delay stretches if the time scale is
            // lowered.
            yield return new WaitForSeconds(10f);

            // Only a stored value of exactly 1 selects the tutorial list; a missing key reads as
            // 0.
            if (PlayerPrefs.GetInt("tutorial_enabled") == 1)
            {
                startingQuestTutorial.ForEach(x => QuestManager.Instance.QuestStart(x, true));
            }
            else
            {
                startingQuest.ForEach(x => QuestManager.Instance.QuestStart(x, true));

            }

        }
    }
}
