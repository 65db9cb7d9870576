/*
 * Runs the new-game panel. The player steps through the difficulty profiles of a bundle, where the
 * last profile is the custom one, and switches the tutorial on or off. OnNewGame writes the
 * tutorial choice to PlayerPrefs and passes the chosen profile index to the parent UIMainMenu. For
 * the custom profile it also passes override values collected from the active difficulty option
 * widgets under this panel.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using MelleLio.Game.Difficulty;
using MelleLio.Engine.Scenes;

namespace MelleLio.UI.MainMenu
{
    public class UIMainMenuNewGame : MonoBehaviour
    {
        #region Unity Inspector public variables        
        #endregion

        #region Unity Inspector private variables
        [TitleAttribute("Defaults Settings")]
        [SerializeField] private DifficultyBundle difficultyBundle;
        [SerializeField] private int difficultyDefault;

        [TitleAttribute("Components Settings")]
        [SerializeField] private TextMeshProUGUI uiLabelDifficulty;
        [SerializeField] private TextMeshProUGUI uiTextboxDifficulty;
        [SerializeField] private TextMeshProUGUI uiLabelTutorial;
        [SerializeField] private GameObject customDifficultyPanel;
        #endregion

        #region public variables

        // Unity Inspector Variable references 
        public DifficultyBundle DifficultyBundle { get { return difficultyBundle; } }
        /// <summary>
        /// Index into DifficultyBundle.DifficultyProfiles that the panel opens on.
        /// </summary>
        public int DifficultyDefault { get { return difficultyDefault; } }

        public TextMeshProUGUI UiTextboxDifficulty { get { return uiTextboxDifficulty; } }
        #endregion

        #region private variables

        #endregion

        #region Unity methods
        #endregion

        #region public methods

        // Inter system api

        public void OnPanelInitialize()
        {
            CurrentDifficulty = DifficultyDefault;
            // Stepping one above the default and then back by one lands on the default while also
            // refreshing the labels: a default of 1 becomes 2, then 1.
            CurrentDifficulty += 1;
            OnDifficultyChanged(-1);
            // The tutorial starts switched on.
            OnTutorialChanged(1);
        }

        public void OnDifficultyChanged(int dir)
        {
            // The last profile is the custom option
            CurrentDifficulty += dir;
            // Stepping is clamped, not wrapped. With four profiles the index stays within 0 to 3,
            // so -1 at index 0 stays at 0, and 3 is the custom profile.
            CurrentDifficulty = Mathf.Clamp(CurrentDifficulty, 0, DifficultyBundle.DifficultyProfiles.Count - 1);

            var profile = DifficultyBundle.DifficultyProfiles[CurrentDifficulty];

            var isCustom = CurrentDifficulty == DifficultyBundle.DifficultyProfiles.Count - 1;
            // The custom profile swaps the description text for the custom settings panel.
            uiTextboxDifficulty.gameObject.SetActive(!isCustom);
            customDifficultyPanel.gameObject.SetActive(isCustom);

            var name = MelleLio.Engine.Localization.LocalizationManager.GetString(profile.NameLocaleId);
            var description = MelleLio.Engine.Localization.LocalizationManager.GetString(profile.DescriptionLocaleId);

            uiLabelDifficulty.text = name;
            UiTextboxDifficulty.text = description;
        }

        public void OnTutorialChanged(int dir)
        {
            // Any positive step turns the tutorial on; zero or a negative step turns it off. The
            // labels are fixed strings, not localized.
            CurrentTutorial = dir > 0 ? 1 : 0;
            uiLabelTutorial.text = dir > 0 ? "ON" : "OFF";
        }

        public void OnNewGame()
        {
            // Stored as 1 or 0 under tutorial_enabled before the menu is told to start.
            PlayerPrefs.SetInt("tutorial_enabled", CurrentTutorial);

            var menu = GetComponentInParent<UIMainMenu>();
            // GetComponentsInChildren skips inactive objects, so options on a hidden custom panel
            // are not collected.
            var dynamicOptions = GetComponentsInChildren<UIMainMenuNewGameDifficultyOption>();
            Dictionary<string, float> overrideValues = new Dictionary<string, float>();


            foreach (var item in dynamicOptions)
            {
                // Each option adds the key and value pairs of its currently selected setting;
                // Dictionary.Add throws if two options supply the same key.
                foreach (var setting in item.settings[item.currentSetting].overrideValues)
                {
                    overrideValues.Add(setting.key, setting.value);
                }
            }

            bool isCustom = CurrentDifficulty == DifficultyBundle.DifficultyProfiles.Count - 1;
            // Preset profiles pass null, so any collected overrides are used only for the custom
            // profile.
            menu.OnNewGameStory(CurrentDifficulty, isCustom ? overrideValues : null);
        }



        #region private methods
        private int CurrentDifficulty { get; set; }
        /// <summary>
        /// 1 when the tutorial is on, 0 when it is off.
        /// </summary>
        private int CurrentTutorial { get; set; }

        #endregion
    }
    #endregion
}
