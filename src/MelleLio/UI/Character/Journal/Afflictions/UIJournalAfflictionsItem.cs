/*
 * Fills one affliction entry in the journal. OnSetup makes the entry visible when the survivor has
 * contacted affRef or the journal debug flag is on. It builds a description from an effects
 * section and a treatments section. Visible entries show the title, description and preview.
 * Hidden entries show only the overlay and start a coroutine that steps it through overlayImages.
 * The panel reads IsVisible after OnSetup to sort the entries.
 */
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Difficulty;

namespace MelleLio.UI.Character.Journal.Afflictions
{
    public class UIJournalAfflictionsItem : MonoBehaviour
    {
        [Header("Components")]
        public int orderPriority;
        public TextMeshProUGUI labelTitle;
        public TextMeshProUGUI labelDescription;
        [Space]
        public Image imagePreview;
        public Image imageOverlay;

        [Header("Data")]
        public Affliction affRef;
        [Space]
        public Sprite[] overlayImages;
        public float overlayImagesUpdate;
        public string localizationEffectsTitle;
        public string localizationUnknownTitle;
        public string localizationNATitle;
        public string localizationTreatmentsTitle;
        
        Coroutine OverlayAnimRoutine { get; set; }

        public bool IsVisible { get; private set; }

        public void OnSetup()
        {
            bool state = SurvivorCore.InstanceHealthModule.ContactedAfflictions.Contains(affRef);
            state |= UIJournal.journalDebug;
            IsVisible = state;
            // Counts as fully revealed when the current profile is at index 0 or 1 of the profile
            // list. A profile that is not in the list gives -1, which also passes this check.
            bool journalFullyRevealed = DifficultySystem.Instance.ProfilesBundle.DifficultyProfiles.IndexOf(DifficultySystem.Instance.CurrentProfile) <= 1;

            string labelTitleStr = LocalizationManager.GetString(affRef.UiNameStringLocaleId);
            string labelDescritpionStr = LocalizationManager.GetString(localizationEffectsTitle) + "\n";
            labelDescritpionStr += LocalizationManager.GetString(affRef.UiDescriptionStringLocaleId) + "\n";
            labelDescritpionStr += "\n" + LocalizationManager.GetString(localizationTreatmentsTitle) + "\n";
            // An affliction with no treatments at all shows the not-applicable text, not the
            // unknown text.
            if (affRef.Treatment.Count == 0)
                labelDescritpionStr += LocalizationManager.GetString(localizationNATitle) + "\n";
            else
            {
                int validTreatments = 0;
                for (int i = 0; i < affRef.Treatment.Count; i++)
                {
                    // A treatment line is shown if the difficulty reveals everything, the survivor
                    // has that treatment id recorded, or debug is on.
                    if (journalFullyRevealed ||
                        SurvivorCore.InstanceHealthModule.ContactedAfflictionsTreatmets.Contains(affRef.Treatment[i].TreatmentId) ||
                        UIJournal.journalDebug)
                    {
                        validTreatments++;
                        string individualEffectStr = LocalizationManager.GetString(affRef.Treatment[i].UiDescriptionStringLocaleId) + "\n";
                        // The check searches the whole text built so far, effects included. A
                        // treatment line identical to an earlier line is therefore added only
                        // once.
                        if (!labelDescritpionStr.Contains(individualEffectStr)) labelDescritpionStr += individualEffectStr;
                    }
                }
                // Treatments exist but none are unlocked, so the unknown label keeps the section
                // from being empty.
                if(validTreatments == 0)
                    labelDescritpionStr += LocalizationManager.GetString(localizationUnknownTitle) + "\n";
            }
            
            
            // Title and description text are filled even for hidden entries; their objects are
            // deactivated just below.
            labelDescription.text = labelDescritpionStr;

            labelTitle.gameObject.SetActive(state);
            labelDescription.gameObject.SetActive(state);
            imagePreview.gameObject.SetActive(state);
            labelTitle.text = labelTitleStr;
            imagePreview.sprite = affRef.Icon;
            imageOverlay.gameObject.SetActive(!state);

            if (!state)
            {
                // Stops any running animation first, so a repeated OnSetup does not leave two
                // coroutines driving the same overlay.
                if (OverlayAnimRoutine != null) StopCoroutine(OverlayAnimRoutine);
                OverlayAnimRoutine = StartCoroutine(OverlayAnimationRoutine());
            }
        }

        /// <summary>
        /// Hides the overlay, then shows the next sprite after each overlayImagesUpdate seconds and
        /// ends on the last one. For example, 4 sprites at 0.1 gives the final frame at about 0.4
        /// s. With an empty array the overlay stays disabled.
        /// </summary>
        private IEnumerator OverlayAnimationRoutine()
        {
            imageOverlay.enabled = false;
            for(int i = 0; i < overlayImages.Length; i++)
            {
                // Real-time waits keep the animation running even while Time.timeScale is zero.
                yield return new WaitForSecondsRealtime(overlayImagesUpdate);
                imageOverlay.enabled = true;
                imageOverlay.sprite = overlayImages[i];
            }

            OverlayAnimRoutine = null;
        }
    }
}
