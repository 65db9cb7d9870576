/*
 * Shows one note in the journal. It is revealed when the survivor's equipment contains itemRef, or
 * the journal debug flag is on. A key icon appears when keyRef is held as well. Hidden notes show
 * only the overlay and animate it. Unlike the other journal entries, it exposes no IsVisible or
 * sort key.
 */
using Sirenix.OdinInspector;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.Utilities;
using System.Collections.Generic;
using MelleLio;
using MelleLio.Game.Survivor.Building;
using MelleLio.Game.Survivor.Crafting;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Difficulty;

namespace MelleLio.UI.Character.Journal.Notes
{
    public class UIJournalNotesItem : MonoBehaviour
    {
        [Header("Components")]
        public TextMeshProUGUI labelTitle;
        public TextMeshProUGUI labelDescription;
        public Image imageBackground;
        public Image imageKey;
        public Image imageOverlay;
        [Header("Data")]
        public EquipmentItem itemRef;
        public EquipmentItem keyRef;
        public string itemContentLocaleId;
        [Space]
        public Sprite[] overlayImages;
        public float overlayImagesUpdate = 0.1f;

        Coroutine OverlayAnimRoutine { get; set; }


        public void OnSetup()
        {
            // With no item set, the entry keeps its prefab state.
            if (itemRef == null) return;

            bool hasItem = SurvivorCore.InstanceEquipmentModule.ContainsItem(itemRef, 1f);
            // An unset keyRef gives false without querying equipment. Debug does not force the
            // key.
            bool hasKey = keyRef && (SurvivorCore.Instance.SurvivorEquipmentInstance.ContainsItem(keyRef, 1f));
            hasItem |= UIJournal.journalDebug;

            labelTitle.gameObject.SetActive(hasItem);
            labelDescription.gameObject.SetActive(hasItem);
            imageBackground.gameObject.SetActive(hasItem);
            // The key icon needs both the note and the key.
            imageKey.gameObject.SetActive(hasItem && hasKey);
            imageOverlay.gameObject.SetActive(!hasItem);

            // Text is filled even when hidden; the labels were deactivated above.
            labelTitle.text = itemRef.UiNameString;
            labelDescription.text = LocalizationManager.GetString(itemContentLocaleId);

            if (!hasItem)
            {
                // Stopping the previous run prevents two coroutines from animating the same
                // overlay.
                if (OverlayAnimRoutine != null) StopCoroutine(OverlayAnimRoutine);
                OverlayAnimRoutine = StartCoroutine(OverlayAnimationRoutine());
            }
        }

        /// <summary>
        /// Hides the overlay, then shows one sprite per overlayImagesUpdate real-time seconds,
        /// finishing on the last one and clearing the handle.
        /// </summary>
        private IEnumerator OverlayAnimationRoutine()
        {
            imageOverlay.enabled = false;
            for (int i = 0; i < overlayImages.Length; i++)
            {
                yield return new WaitForSecondsRealtime(overlayImagesUpdate);
                imageOverlay.enabled = true;
                imageOverlay.sprite = overlayImages[i];
            }

            OverlayAnimRoutine = null;
        }
    }
}
