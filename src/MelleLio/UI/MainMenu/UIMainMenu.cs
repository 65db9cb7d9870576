/*
 * Main menu controller that enables the load and continue buttons when saves exist and routes menu
 * actions. Continue, Load and New Game each load or create a save through SaveManager, unload the
 * gameplay and main menu scenes, then load the gameplay scene. Quit goes through a modal question
 * whose answer comes back through OnModalResponse.
 */
using MelleLio.Engine.Localization;
using MelleLio.Engine.Saves;
using MelleLio.Engine.Scenes;
using MelleLio.UI.Globals.Modal;
using Steamworks;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MelleLio.UI.MainMenu
{
    public class UIMainMenu : MonoBehaviour, IModalWindowListener
    {
        public string sceneGameplayIslandHandle;

        public string sceneMainMenu;

        public GameObject continueButton;

        public GameObject loadButton;

        [Space]
        [SerializeField]
        private string modalDesktopTitleLocaleId;

        [SerializeField]
        private string modalDesktopContentLocaleId;

        private void Start()
        {
            this.Show();
        }

        public virtual void Show()
        {
            // Both buttons are interactable only when SaveFileGetAll finds at least one save in
            // the save data path; the continue button may be left unassigned.
            int saveCount = SaveManager.Instance.SaveFileGetAll(SaveManager.Instance.SaveDataPath, "").Count;
            this.loadButton.GetComponent<Button>().interactable = saveCount > 0;
            if (this.continueButton != null)
            {
                this.continueButton.GetComponent<Button>().interactable = saveCount > 0;
            }
        }

        public void OnContinue()
        {
            // Returns without doing anything if the save folder does not exist or holds no .sav
            // file.
            if (!Directory.Exists(SaveManager.Instance.SaveDataPath))
            {
                return;
            }
            FileInfo[] files = new DirectoryInfo(SaveManager.Instance.SaveDataPath).GetFiles("*.sav");
            if (files.Length == 0)
            {
                return;
            }
            // Picks the .sav file with the latest LastWriteTime.
            FileInfo fileInfo = files.OrderByDescending((FileInfo f) => f.LastWriteTime).First();
            SaveManager.Instance.SaveFileLoad(fileInfo.FullName);
            // The gameplay scene is unloaded before it is loaded again, with session data cleaned
            // between the unloads and the load.
            SceneManager.Instance.UnloadScene(this.sceneGameplayIslandHandle);
            SceneManager.Instance.UnloadScene(SceneManager.Instance.SceneMainMenuHandle);
            MemoryCleanup.Instance.CleanSessionData();
            SceneManager.Instance.LoadScene(this.sceneGameplayIslandHandle);
        }

        public void OnQuit()
        {
            string @string = LocalizationManager.GetString(this.modalDesktopTitleLocaleId);
            string string2 = LocalizationManager.GetString(this.modalDesktopContentLocaleId);
            // The response id "quit" is what OnModalResponse checks before calling
            // Application.Quit.
            UIModalWindow.RequestModalWindow(ModalType.Question, this, string2, @string, "quit");
        }

        public void OnLoadGame(SaveContainer saveMeta)
        {
            // Unlike OnContinue, loading a chosen save also calls CleanSession before the save is
            // read.
            MemoryCleanup.Instance.CleanSession();
            SaveManager.Instance.SaveFileLoad(saveMeta.GetEntry<string>("path"));
            SceneManager.Instance.UnloadScene(this.sceneGameplayIslandHandle);
            SceneManager.Instance.UnloadScene(SceneManager.Instance.SceneMainMenuHandle);
            MemoryCleanup.Instance.CleanSessionData();
            SceneManager.Instance.LoadScene(this.sceneGameplayIslandHandle);
        }

        public void OnDeleteGame(SaveContainer saveMeta)
        {
            // Deletes the file at the save's stored path; the menu buttons are not refreshed here.
            SaveManager.Instance.SaveFileDelete(saveMeta.GetEntry<string>("path"));
        }

        public void OnReportBug()
        {
            SteamFriends.OpenWebOverlay("https://steamcommunity.com/app/STEAM_APP_ID/discussions/1/", false);
        }

        public void OnNewGameStory(int difficultyLevel, Dictionary<string, float> difficultyOverrides)
        {
            // Creates the file, loads it, adds the core entries with UpdateSave, then writes it
            // back to the same path before the scenes are switched.
            string savePath = SaveManager.Instance.SaveFileCreate(SaveManager.Instance.SaveDataPath, true, true);
            SaveContainer saveContainer = new SaveContainer("core");
            saveContainer.SetEntry<int>("core_difficulty", difficultyLevel);
            saveContainer.SetEntry<bool>("core_newgame", true);
            // A null overrides dictionary is stored as an empty one, so the entry always exists.
            if (difficultyOverrides == null)
            {
                difficultyOverrides = new Dictionary<string, float>();
            }
            saveContainer.SetEntry<Dictionary<string, float>>("core_difficulty_overrides", difficultyOverrides);
            SaveManager.Instance.SaveFileLoad(savePath);
            SaveManager.Instance.UpdateSave(saveContainer);
            SaveManager.Instance.SaveFileWrite(savePath, false);
            SceneManager.Instance.UnloadScene(this.sceneGameplayIslandHandle);
            SceneManager.Instance.UnloadScene(SceneManager.Instance.SceneMainMenuHandle);
            SceneManager.Instance.LoadScene(this.sceneGameplayIslandHandle);
        }

        public void OnNewGameSandbox()
        {
        }

        public virtual void OnModalResponse(ModalResponse response, string response_id)
        {
            // A positive "continue" response is explicitly ignored. Only a positive "quit" closes
            // the application, and any other response does nothing.
            if (response == ModalResponse.POSITIVE && response_id == "continue")
            {
                return;
            }
            if (response == ModalResponse.POSITIVE && response_id == "quit")
            {
                Application.Quit();
            }
        }
    }
}
