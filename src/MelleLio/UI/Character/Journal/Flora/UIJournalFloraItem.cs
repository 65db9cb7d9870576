/*
 * Fills one flora entry with a title, an effect description, a brew description and a preview.
 * OnSetup first works out discovery, description, name and brew reveal from the survivor's
 * equipment and health records. It then lets debug or the easiest difficulty force everything on.
 * Undiscovered entries hide their content and play the overlay animation. IsVisible, which the
 * panel sorts by, is taken before those overrides.
 */
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Difficulty;

namespace MelleLio.UI.Character.Journal.Flora
{
    public class UIJournalFloraItem : MonoBehaviour
    {
        [Header("Components")]
        public TextMeshProUGUI labelTitle;
        public int orderPriority;
        public Image imageDescriptionEffect;
        public TextMeshProUGUI labelDescriptionEffect;
        public Image imageDescriptionBrew;
        public TextMeshProUGUI labelDescriptionBrew;
        [Space]
        public Image imagePreview;
        public Image imageOverlay;

        [Header("Data")]
        public EquipmentItem itemRef;
        /// <summary>
        /// Item whose treatments decide the brew reveal; if unset, the brew text is the
        /// not-applicable string.
        /// </summary>
        public EquipmentItem itemBrewRef;
        public Sprite itemImage;
        [Space]
        public Sprite[] overlayImages;
        public float overlayImagesUpdate;
        [Space]
        public string unrevealedDescription;
        public string naDescription;
        public string revealedDescriptionEffect;
        public string revealedDescriptionBrewEffect;

        Coroutine OverlayAnimRoutine { get; set; }

        public bool IsVisible { get; private set; }
        

        public void OnSetup()
        {
            bool discoveredState = SurvivorEquipment.Instance.RevealItemDiscoveredCheck(itemRef);
            // Captured before the debug and difficulty overrides, so sorting reflects real
            // discovery even when every entry is drawn.
            IsVisible = discoveredState;
            // The effect is revealed when the item is revealed in any state or does not use
            // description revealing, and then only if discovered.
            bool drawRevealedDescription = SurvivorEquipment.Instance.RevealItemRevealedCheckAnyState(itemRef) || !itemRef.UseDescriptionRevealing;
            drawRevealedDescription &= discoveredState;
            // The name flag is not gated by discovery; the title still needs both flags below.
            bool drawRevealedName = SurvivorEquipment.Instance.RevealItemNameCheck(itemRef) || !itemRef.UseDescriptionRevealing;
            bool drawBrewDescription = CheckForBrewTest();
            drawBrewDescription &= discoveredState;
            // Only the profile at index 0 reveals flora. The affliction entries also accept index
            // 1.
            bool journalFullyRevealed = DifficultySystem.Instance.ProfilesBundle.DifficultyProfiles.IndexOf(DifficultySystem.Instance.CurrentProfile) == 0;
            discoveredState |= UIJournal.journalDebug || journalFullyRevealed;
            drawRevealedDescription |= UIJournal.journalDebug || journalFullyRevealed;
            drawBrewDescription |= UIJournal.journalDebug || journalFullyRevealed;

            string localiedDescriptionEffect = LocalizationManager.GetString(revealedDescriptionEffect);
            string localiedDescriptionBrewEffect = LocalizationManager.GetString(revealedDescriptionBrewEffect);
            string localiedDescriptionUnrevealed = LocalizationManager.GetString(unrevealedDescription);
            string localiedDescriptionNA = LocalizationManager.GetString(naDescription);

            labelTitle.gameObject.SetActive(discoveredState);
            labelDescriptionEffect.gameObject.SetActive(discoveredState);
            imageDescriptionEffect.gameObject.SetActive(discoveredState);
            labelDescriptionBrew.gameObject.SetActive(discoveredState);
            imageDescriptionBrew.gameObject.SetActive(discoveredState);
            imagePreview.gameObject.SetActive(discoveredState);

            // The real name needs both the description and name flags. For example, a revealed
            // name with an unrevealed description still shows UiNameUnrevealed.
            labelTitle.text = (drawRevealedDescription && drawRevealedName) ? itemRef.UiNameString : itemRef.UiNameUnrevealed;
            labelDescriptionEffect.text = drawRevealedDescription ? localiedDescriptionEffect : localiedDescriptionUnrevealed;
            labelDescriptionBrew.text = drawBrewDescription ? localiedDescriptionBrewEffect : localiedDescriptionUnrevealed;
            // These not-applicable overrides run last, so they win over any reveal, including
            // debug.
            if (!itemBrewRef)
                labelDescriptionBrew.text = localiedDescriptionNA;
            if (!itemRef.IsClass(EquipmentItem.ItemType.Consumable))
                labelDescriptionEffect.text = localiedDescriptionNA;
            imagePreview.sprite = itemImage;
            imageOverlay.gameObject.SetActive(!discoveredState);

            if (!discoveredState)
            {
                if (OverlayAnimRoutine != null) StopCoroutine(OverlayAnimRoutine);
                OverlayAnimRoutine = StartCoroutine(OverlayAnimationRoutine());
            }
        }

        /// <summary>
        /// Checks every treatment of every contacted affliction for one that needs itemBrewRef. If
        /// at least one matches, the result is true only if one of the matching treatment ids is
        /// recorded. If none match, the result falls back to whether the brew item has been
        /// revealed in any state.
        /// </summary>
        bool CheckForBrewTest()
        {
            if (itemBrewRef == null) return false;

            bool hasBrewEffect = false;
            bool hasBrewCleanse = false;
            foreach (Affliction aff in SurvivorCore.InstanceHealthModule.ContactedAfflictions)
            {
                foreach(AfflictionTreatment treatment in aff.Treatment)
                {
                    if (treatment.TreatmentSimpleItemNeeded.ItemReference == itemBrewRef)
                    {
                        hasBrewEffect = true;
                        if (SurvivorCore.InstanceHealthModule.ContactedAfflictionsTreatmets.Contains(treatment.TreatmentId))
                        {
                            hasBrewCleanse = true;
                            // Break leaves only the inner loop; the outer loop continues, but
                            // hasBrewCleanse stays true.
                            break;
                        }
                    }
                }
            }
            if (hasBrewEffect && hasBrewCleanse) return true;
            else if(hasBrewEffect && !hasBrewCleanse) return false;
            else if(!hasBrewEffect) return SurvivorEquipment.Instance.RevealItemRevealedCheckAnyState(itemBrewRef);
            return false;
        }

        /// <summary>
        /// Steps the overlay through overlayImages on real time, ending on the last sprite. An
        /// empty array leaves the overlay disabled.
        /// </summary>
        private IEnumerator OverlayAnimationRoutine()
        {
            imageOverlay.enabled = false;
            for(int i = 0; i < overlayImages.Length; i++)
            {
                yield return new WaitForSecondsRealtime(overlayImagesUpdate);
                imageOverlay.enabled = true;
                imageOverlay.sprite = overlayImages[i];
            }

            OverlayAnimRoutine = null;
        }
    }
}
