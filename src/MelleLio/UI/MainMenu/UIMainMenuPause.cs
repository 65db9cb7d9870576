/*
 * Extends UIMainMenu to serve as either the in-game pause menu or the death menu, depending on
 * isDeathMenu. Show disables the death menu's load and checkpoint buttons when the current session
 * has no saves; in the pause menu it fills a stats line instead. UpdateDays writes the day
 * counter, and in the pause menu adds the difficulty name. Quitting goes through the "quitmenu"
 * modal response. The pause menu asks for confirmation first, while the death menu calls the
 * handler directly. The handler unloads the gameplay scene and the main menu scene, then loads the
 * main menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;
using MelleLio.Engine.Saves;
using System.Linq;
using System;
using MelleLio.Engine.Localization;
using LocalizationManager = MelleLio.Engine.Localization.LocalizationManager;
using MelleLio.UI.Globals.Modal;
using MelleLio.Engine.Environment;
using SceneManager = MelleLio.Engine.Scenes.SceneManager;
using MelleLio.Game.Difficulty;
using MelleLio.Engine;

namespace MelleLio.UI.MainMenu
{
    public class UIMainMenuPause : UIMainMenu
    {
        #region Unity Inspector public variables
        [TitleAttribute("Pause Menu settings")]
        public bool isDeathMenu = false;
        [HideIfAttribute("isDeathMenu", true)] public string savingStringLocaleId;
        [ShowIfAttribute("isDeathMenu", true)] public GameObject deathMenuLoad;
        [ShowIfAttribute("isDeathMenu", true)] public GameObject deathMenuCheckpoint;
        public Doozy.Engine.UI.UIView parentView;

        #endregion

        #region Unity Inspector private variables
        [Space]
        [SerializeField] private string modalMenuTitleLocaleId;
        [SerializeField] private string modalMenuContentLocaleId;

        [Space]
        [SerializeField] private TextMeshProUGUI daysLabel;
        [SerializeField] private string daysLocaleId;

        [Space]
        public TextMeshProUGUI statsLabel;
        public string statsFormatLocaleId;

        #endregion

        public override void Show()
		{
            base.Show();

            if (isDeathMenu)
            {
                // Saves are filtered by the session id held in the meta container, so only saves
                // from this run enable the buttons.
                var currentSession = SaveManager.Instance.ReadContainer("meta").GetEntry<string>("session");
                var saves = SaveManager.Instance.SaveFileGetAll(SaveManager.Instance.SaveDataPath, currentSession);

                deathMenuLoad.GetComponent<Button>().interactable = saves.Count > 0;
                deathMenuCheckpoint.GetComponent<Button>().interactable = saves.Count > 0;

                // The death menu stops here and shows no stats.
                return;
            }

            var lifespan = SessionManager.Instance.StatsGetValue("exploration_distance");
            var afflictions = SessionManager.Instance.StatsGetValue("health_afflictions_cured");
            var kills = SessionManager.Instance.StatsGetValue("hunting_animals_killed");
            var crafts = SessionManager.Instance.StatsGetValue("items_crafted");

            // The localized format gets the exploration distance converted to kilometres, then
            // cured afflictions, animals killed and items crafted, as arguments 0 to 3.
            var labelStr = string.Format(LocalizationManager.GetString(statsFormatLocaleId), UnitsUtils.Instance.GetLenghtKmFor(lifespan), afflictions, kills, crafts);
            statsLabel.text = labelStr;
        }

        public void UpdateDays()
        {
            // A Unity object reference tests false when unassigned or destroyed, so menus without
            // a days label skip this.
            if (!daysLabel)
                return;

            // GameplayDays is shown plus one, so a value of 0 displays as day 1.
            daysLabel.text = LocalizationManager.GetString(daysLocaleId) + " " + (EnvironmentCore.Instance.GameplayDays+1);

            // Only on pause menu difficulty will matter since otherwise is irrelevant
            if (!isDeathMenu)
			{
                daysLabel.text += "\n" + MelleLio.Engine.Localization.LocalizationManager.GetString(DifficultySystem.Instance.CurrentProfile.NameLocaleId);
            }
        }

		public void OnQuitToMenu()
		{
            string titleString = LocalizationManager.GetString(modalMenuTitleLocaleId);
            string contentString = LocalizationManager.GetString(modalMenuContentLocaleId);

            if (!isDeathMenu)
			{
                // The "quitmenu" id ties this request to the branch in OnModalResponse.
                UIModalWindow.RequestModalWindow(ModalType.Question, this, contentString, titleString, "quitmenu");
                return;
            }
            // The death menu skips confirmation by answering its own request with Ok.
            OnModalResponse(ModalResponse.Ok, "quitmenu");
        }

        public void OnLoadLatest()
        {
            // Passes an empty filter, while Show passes the current session id.
            List<SaveContainer> saveList = SaveManager.Instance.SaveFileGetAll(SaveManager.Instance.SaveDataPath, "");
            if (saveList.Count == 0)
                return;

            // Sorted newest first by timestamp, so saveList[0] is the latest save; a malformed
            // timestamp makes ParseExact throw.
            saveList = saveList.OrderByDescending(x =>
            {
                return DateTime.ParseExact(x.GetEntry<string>("timestamp"), "yyyyMMdd_HHmmss", null);
            }).ToList();

            OnLoadGame(saveList[0]);
        }

		/// <summary>
		/// Only an Ok answer to "quitmenu" is acted on; other ids and Cancel are ignored.
		/// </summary>
		public override void OnModalResponse(ModalResponse response, string response_id)
		{
			if (response_id == "quitmenu")
            {
                if (response == ModalResponse.Ok)
                {
                    // Both the gameplay island scene and the main menu scene are unloaded before
                    // the main menu handle is loaded again.
                    SceneManager.Instance.UnloadScene(sceneGameplayIslandHandle);
                    SceneManager.Instance.UnloadScene(SceneManager.Instance.SceneMainMenuHandle);

                    SceneManager.Instance.LoadScene(SceneManager.Instance.SceneMainMenuHandle);
                }
			}
		}
        #region Coroutine

        #endregion
    }

}
