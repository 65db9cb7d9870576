/*
 * Fills one row of the load-game list from a save's metadata and keeps that metadata for the
 * parent menu. When clicked, the row reports itself to the UIMainMenuLoadGame it sits under.
 */
using UnityEngine;
using TMPro;
using Sirenix.OdinInspector;
using MelleLio.Engine.Localization;

using MelleLio.Engine.Saves;
using System;
using LocalizationManager = MelleLio.Engine.Localization.LocalizationManager;

namespace MelleLio.UI.MainMenu
{
    public class UILoadMenuListItem : MonoBehaviour
    {
        #region Unity Inspector public variables


        #endregion

        #region Unity Inspector private variables
        [SerializeField] private TextMeshProUGUI uiLabelName;
        [SerializeField] private TextMeshProUGUI uiLabelTimestamp;
        #endregion

        #region public variables

        // Unity Inspector variables references
        public TextMeshProUGUI UiLabelName { get { return uiLabelName; } }
        public TextMeshProUGUI UiLabelTimestamp { get { return uiLabelTimestamp; } }

        /// <summary>
        /// Read back by UIMainMenuLoadGame.OnSaveSelected when this row is chosen.
        /// </summary>
        public SaveContainer SaveMetadata { get; set; }

        #endregion

        #region private variables

        #endregion

        #region MonoBehaviour
        

        #endregion

        #region public methods

        #endregion

        #region private methods

        public void OnSetup(SaveContainer saveMetadata)
		{
            SaveMetadata = saveMetadata;
            UiLabelName.text = saveMetadata.GetEntry<string>("stype");

            // An empty or missing progress entry leaves the label as just the save type; a value
            // of "3" gives the save type followed by " - ", the localized ui_day text, a space and
            // 3.
            var progress = saveMetadata.GetEntry<string>("sprogress");

            // The progress flag is displayed to the player as the day
            if (!string.IsNullOrEmpty(progress))
            {
                UiLabelName.text += " - " + LocalizationManager.GetString("ui_day") + " " + progress;
            }

            // The timestamp must match yyyyMMdd_HHmmss exactly: eight date digits, an underscore,
            // then six time digits. Any other text makes ParseExact throw a FormatException. The
            // result is shown with the current culture's default format.
            var timestamp = DateTime.ParseExact(saveMetadata.GetEntry<string>("timestamp"), "yyyyMMdd_HHmmss", null);
            UiLabelTimestamp.text = timestamp.ToString();
        }

        public void OnClick()
		{
            // Expects the row to sit under a UIMainMenuLoadGame in the hierarchy.
            var menu = GetComponentInParent<UIMainMenuLoadGame>();
            menu.OnSaveSelected(this);
        }
        #endregion

        #region MonoBehaviour events

        #endregion

        #region Coroutine


        #endregion
    }

}
