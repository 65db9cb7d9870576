/*
 * Lets the survivor hover over and use an object. Hover and HoverOver switch an optional highlight
 * object on and off, Interact hands the survivor to the InteractionLogic on the same GameObject,
 * and InteractOver releases it. A private Interacting flag pairs these calls, so Deinitialize runs
 * only after an Interact. The hover texts, icon and tutorial id are Inspector data exposed
 * read-only.
 */
using MelleLio.Game.Survivor;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Mechanics
{
    [HideMonoScript]
    public class InteractionEntity : MonoBehaviour, ISaveable
    {
        #region Inspector

        [Title("Interaction Entity", titleAlignment: TitleAlignments.Left)]
        [SerializeField] private bool isInteractable = true;

        [Header("Hover Settings")]
        [SerializeField] private string hoverTitleLocaleId = "";
        [SerializeField] private string hoverDescriptionLocaleId = "";
        [SerializeField] private Sprite hoverIcon;
        [SerializeField] private string hoverTutorialId = "";
        [SerializeField] private GameObject hoverHighlight;

        /// <summary>
        /// Settable from outside but never read in this class, so Hover and Interact still run when
        /// it is false.
        /// </summary>
        public bool IsInteractable { get => isInteractable; set => isInteractable = value; }
        public string HoverTitleLocaleId => hoverTitleLocaleId;
        public string HoverDescriptionLocaleId => hoverDescriptionLocaleId;
        public Sprite HoverIcon => hoverIcon;
        public string HoverTutorialId => hoverTutorialId;

        #endregion

        private InteractionLogic interactableInstance;
        /// <summary>
        /// Interact needs an InteractionLogic on the same GameObject, which is found on first use
        /// and then cached.
        /// </summary>
        public InteractionLogic InteractableInstance
        {
            get
            {
                if (interactableInstance == null)
                    interactableInstance = GetComponent<InteractionLogic>();

                return interactableInstance;
            }
        }

        private bool Interacting { get; set; }

        #region Interaction

        public void Hover()
        {
            if (hoverHighlight != null)
                hoverHighlight.SetActive(true);
        }

        public void HoverOver()
        {
            if (hoverHighlight != null)
                hoverHighlight.SetActive(false);
        }

        public void Interact(SurvivorCore survivorCoreInstance)
        {
            // Calling Interact twice before InteractOver initializes the logic twice, but one
            // InteractOver then deinitializes it only once.
            Interacting = true;
            InteractableInstance.Initialize(survivorCoreInstance);
        }

        public void InteractOver()
        {
            // Without this guard, a load with no interaction running would deinitialize logic that
            // was never initialized.
            if (!Interacting)
                return;

            Interacting = false;
            InteractableInstance.Deinitialize();
        }

        #endregion

        #region ISaveable
        // A load (or the scene unloading) ends any interaction still running, so the logic loads and saves its own state from rest.
        public void OnGameLoaded()
        {
            InteractOver();
        }

        public void OnGameSaving() { }
        #endregion
    }
}
