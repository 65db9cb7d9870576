/*
 * Display settings row that steps through resolutions and fullscreen modes. OnSetup reads the
 * available resolutions, finds the indices that match the current screen and fills both labels.
 * The Next and Previous handlers move an index by one, clamped at the ends, then update the label
 * and notify the parent container. OnApply sends the chosen resolution and mode to TargetManager
 * in a single call, and like the handlers it indexes AvailableResolutions, which OnSetup fills.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MelleLio.UI.MainMenu.Settings
{
    public class UISettingGroupDisplay : UISetting, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
    {
        /// <summary>
        /// Pairs the label's localization id with the FullScreenMode it selects; the list order is
        /// the stepping order.
        /// </summary>
        [Serializable]
        public struct FullScreenDescriptor
        {
            public string nameLocaleId;

            public FullScreenMode displaymode;
        }

        /// <summary>
        /// Starts at -1 so that a first OnSetup finding no matching resolution falls back to the
        /// last entry.
        /// </summary>
        public int CurrentResolutionValue { get; set; } = -1;

        public int CurrentFullscreenValue { get; set; }

        public int CurrentVsyncValue { get; set; }

        [Title("Components Setting")]
        [SerializeField]
        private TextMeshProUGUI labelValueResolution;

        [SerializeField]
        private TextMeshProUGUI labelValueFullscreen;

        [SerializeField]
        private List<FullScreenDescriptor> fullscreenModes;

        public TextMeshProUGUI LabelValueResolution => labelValueResolution;

        public TextMeshProUGUI LabelValueFullscreen => labelValueFullscreen;

        private List<Resolution> AvailableResolutions { get; set; }

        public override void OnSetup()
        {
            base.OnSetup();
            AvailableResolutions = TargetManager.GraphicsGetResolutions();
            for (int i = 0; i < AvailableResolutions.Count; i++)
            {
                // A resolution matches only when its width, height and refresh rate all equal the
                // current screen's; the first match wins.
                if (AvailableResolutions[i].width == Screen.width && AvailableResolutions[i].height == Screen.height && AvailableResolutions[i].refreshRate == Screen.currentResolution.refreshRate)
                {
                    CurrentResolutionValue = i;
                    break;
                }
            }
            CurrentFullscreenValue = fullscreenModes.FindIndex((FullScreenDescriptor x) => x.displaymode == Screen.fullScreenMode);
            // When the current mode is not in the list, the last descriptor is selected.
            if (CurrentFullscreenValue < 0)
            {
                CurrentFullscreenValue = fullscreenModes.Count - 1;
            }
            // Any out-of-range index, including -1, falls back to the last resolution. For
            // example, with 5 resolutions and no match, index 4 is used.
            if (CurrentResolutionValue >= AvailableResolutions.Count || CurrentResolutionValue < 0)
            {
                Debug.Log(Screen.currentResolution);
                CurrentResolutionValue = AvailableResolutions.Count - 1;
            }
            LabelValueResolution.text = GetFormattedResolutionString(AvailableResolutions[CurrentResolutionValue]);
            LabelValueFullscreen.text = MelleLio.Engine.Localization.LocalizationManager.GetString(fullscreenModes[CurrentFullscreenValue].nameLocaleId);
        }

        public override void OnApply()
        {
            Resolution resolution = AvailableResolutions[CurrentResolutionValue];
            FullScreenMode displaymode = fullscreenModes[CurrentFullscreenValue].displaymode;
            // The mode is passed as its integer enum value.
            TargetManager.GraphicsSetWindowState(resolution.width, resolution.height, resolution.refreshRate, (int)displaymode);
        }

        public void OnNextValueResolution()
        {
            int currentResolutionValue = CurrentResolutionValue;
            // Stops at the last index instead of wrapping. For example, at index 4 of 5 entries
            // the next value stays 4, yet the label is still rewritten and the container is still
            // notified.
            int nextValue = ((currentResolutionValue < AvailableResolutions.Count - 1) ? (currentResolutionValue + 1) : currentResolutionValue);
            CurrentResolutionValue = nextValue;
            LabelValueResolution.text = GetFormattedResolutionString(AvailableResolutions[nextValue]);
            ParentSettingContainer.OnValueChanged();
        }

        public void OnPreviousValueResolution()
        {
            int currentResolutionValue = CurrentResolutionValue;
            // Stops at 0 instead of wrapping.
            int previousValue = ((currentResolutionValue > 0) ? (currentResolutionValue - 1) : currentResolutionValue);
            CurrentResolutionValue = previousValue;
            LabelValueResolution.text = GetFormattedResolutionString(AvailableResolutions[previousValue]);
            ParentSettingContainer.OnValueChanged();
        }

        public void OnNextValueFullscreen()
        {
            int currentFullscreenValue = CurrentFullscreenValue;
            // Fullscreen stepping clamps the same way within fullscreenModes.
            int nextValue = ((currentFullscreenValue < fullscreenModes.Count - 1) ? (currentFullscreenValue + 1) : currentFullscreenValue);
            CurrentFullscreenValue = nextValue;
            LabelValueFullscreen.text = MelleLio.Engine.Localization.LocalizationManager.GetString(fullscreenModes[CurrentFullscreenValue].nameLocaleId);
            ParentSettingContainer.OnValueChanged();
        }

        public void OnPreviousValueFullscreen()
        {
            int currentFullscreenValue = CurrentFullscreenValue;
            int previousValue = ((currentFullscreenValue > 0) ? (currentFullscreenValue - 1) : currentFullscreenValue);
            CurrentFullscreenValue = previousValue;
            LabelValueFullscreen.text = MelleLio.Engine.Localization.LocalizationManager.GetString(fullscreenModes[CurrentFullscreenValue].nameLocaleId);
            ParentSettingContainer.OnValueChanged();
        }

        private string GetFormattedResolutionString(Resolution res)
        {
            // Splits Unity's resolution text into two lines by breaking at the " @ " between the
            // size and the refresh rate.
            return res.ToString().Replace(" @ ", "\n");
        }

        /// <summary>
        /// Overridden with an empty body, so this row does nothing on pointer enter.
        /// </summary>
        public override void OnPointerEnter(PointerEventData eventData)
        {
        }
    }
}
