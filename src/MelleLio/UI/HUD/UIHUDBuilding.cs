/*
 * Fills the building-mode HUD label with control hints. The label is rebuilt both on setup and
 * whenever the controller changes, so the shown key names are recomputed.
 */
using MelleLio.Engine.Localization;
using TMPro;
using UnityEngine;

namespace MelleLio.UI.HUD
{
    public class UIHUDBuilding : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI labelControls;

        /// <summary>
        /// Used as a localization key, not shown directly.
        /// </summary>
        [SerializeField]
        private string labelControlsFormat = "[{0}] Place [{2}] Rotate";

        [SerializeField]
        private string inputInteract;

        [SerializeField]
        private string inputRotate;

        [SerializeField]
        private string inputInteractCancel;

        public TextMeshProUGUI LabelControls => labelControls;

        public string LabelControlsFormat => labelControlsFormat;

        public string InputInteract => inputInteract;

        public string InputRotate => inputRotate;

        public void OnSetup()
        {
            SetupControls();
        }

        public void OnControllerChange()
        {
            SetupControls();
        }

        private void SetupControls()
        {
            // The localized format is filled with three arguments: {0} the interact control name,
            // {1} the literal text SCROLL and {2} the cancel control name.
            string @string = LocalizationManager.GetString(labelControlsFormat);
            LabelControls.text = string.Format(@string, Control.GetControlName(InputInteract), "SCROLL", Control.GetControlName(inputInteractCancel));
        }
    }
}
