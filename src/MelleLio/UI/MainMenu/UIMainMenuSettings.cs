/*
 * Coordinates a settings panel's UISetting children with the settings managers. OnPanelInitialize,
 * Cancel and Defaults make each option re-read its value through OnSetup. A change enables Apply
 * and Cancel. Apply pushes every option's value through OnApply and then saves every registered
 * manager to file. Cancel reloads every manager from file before refreshing the options. Defaults
 * resets only the manager named by managerId. Apply and Cancel are enabled only between a change
 * and the next apply or revert; the three commit paths all leave Defaults enabled.
 */
using MelleLio.Engine.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using DG.Tweening;

namespace MelleLio.UI.MainMenu
{
    public class UIMainMenuSettings : MonoBehaviour
    {
        #region Unity Inspector public variables
        #endregion

        #region Unity Inspector private variables
        [TitleAttribute("Component Settings")]
        [SerializeField] private string managerId;
        [SerializeField] private TextMeshProUGUI labelDescription;
        [SerializeField] private string labelDescriptionDefaultLocaleId;
        [Space]
        [SerializeField] private Button buttonDefaults;
        [SerializeField] private Button buttonCancel;
        [SerializeField] private Button buttonApply;

        #endregion

        #region public variables

        // Unity Inspector Variable references 
        public TextMeshProUGUI LabelDescription { get { return labelDescription; } }
        public Button ButtonDefaults { get { return buttonDefaults; } }
        public Button ButtonCancel { get { return buttonCancel; } }
        public Button ButtonApply { get { return buttonApply; } }

        public string LabelDescriptionDefaultLocaleId { get { return labelDescriptionDefaultLocaleId; } }
        #endregion

        #region private variables
        #endregion

        #region public methods

        // Inter system api
        public void OnPanelInitialize()
        {
            // Go through all setting options in the menu panel and update them all to their appropriate values
            var options = GetComponentsInChildren<UISetting>();
            // Only options on active objects are found, since GetComponentsInChildren skips
            // inactive ones.
            foreach (var option in options)
            {
                option.OnSetup();
            }

            // A freshly opened panel has nothing to apply or revert.
            ButtonCancel.interactable = false;
            ButtonApply.interactable = false;
            buttonDefaults.interactable = true;
        }
        /// <summary>
        /// Turns on Apply and Cancel once any value differs from what was last applied or loaded.
        /// </summary>
        public void OnValueChanged()
        {
            ButtonCancel.interactable = true;
            ButtonApply.interactable = true;
            buttonDefaults.interactable = true;
        }

        public void OnApply()
        {
            // This button can handled all settings managers, hence the foreach loop to apply globally.
            var options = GetComponentsInChildren<UISetting>();
            foreach (var option in options)
            {
                // Options apply before the managers save, so the files written below include the
                // values just applied.
                option.OnApply();
            }
            ButtonCancel.interactable = false;
            ButtonApply.interactable = false;
            buttonDefaults.interactable = true;

            // Save everything
            foreach (var manager in SettingsManagerMaster.Instances)
			{
                // Every registered manager is saved, not only the one named by managerId.
                manager.SaveToFile();
            }
        }

        public void OnCancel()
        {
            foreach (var setting in SettingsManagerMaster.Instances)
            {
                // Managers reload first so the OnSetup calls below show the values from file; the
                // reverse order would redisplay the discarded edits.
                setting.LoadFromFile();
            }

            var options = GetComponentsInChildren<UISetting>();
            foreach (var option in options)
            {
                option.OnSetup();
            }

            ButtonCancel.interactable = false;
            ButtonApply.interactable = false;
            buttonDefaults.interactable = true;
        }

		public void OnDefaults()
        {
            var manager = SettingsManagerMaster.GetManager(managerId);
            // An unknown managerId makes the Defaults button do nothing.
            if (manager == null)
                return;

            // Apply and Cancel keep whatever state they had.
            manager.ResetDefaults();

            // Go through all setting options in the menu panel and update them all to their appropriate values
            var options = this.GetComponentsInChildren<UISetting>();
            // Every option under the panel is refreshed, including any tied to other managers,
            // which simply re-read their current values.
            foreach (var option in options)
            {
                option.OnSetup();
            }
        }
        #endregion

        #region private methods

        #endregion

        #region MonoBehaviour events
        #endregion
    }
}
