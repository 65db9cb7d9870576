/*
 * Runs the load-game panel. It lists saves newest first, tracks which one is selected, and sends
 * load or delete requests to the parent UIMainMenu. OnPanelRefresh destroys and rebuilds the rows
 * and clears the selection. Each row's click calls OnSaveSelected, which enables the Load and
 * Delete buttons. Delete does not act at once: it queues a Question modal with this panel as
 * listener. Only an Ok reply deletes the save, rebuilds the list and shows the menu again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using MelleLio.Engine.Saves;
using System.Linq;
using System;
using LocalizationManager = MelleLio.Engine.Localization.LocalizationManager;
using MelleLio.UI.Globals.Modal;

namespace MelleLio.UI.MainMenu
{
    public class UIMainMenuLoadGame : MonoBehaviour, IModalWindowListener
    {
        #region Unity Inspector public variables


        #endregion

        #region Unity Inspector private variables
        [SerializeField] private RectTransform containerSaveList;
        [SerializeField] private GameObject saveTemplate;
        [SerializeField] private float savePadding;
        [Space]
        [SerializeField] private Button buttonLoad;
        [SerializeField] private Button buttonDelete;
        [Space]
        [SerializeField] private string modalTitleLocaleId;
        [SerializeField] private string modalContentLocaleId;

        #endregion

        #region public variables

        // Unity Inspector variables references
        public RectTransform ContainerSaveList { get { return containerSaveList; } }
        public GameObject SaveTemplate { get { return saveTemplate; } }
        public float SavePadding { get { return savePadding; } }

        #endregion

        #region private variables

        /// <summary>
        /// Null means no save is selected; load and delete both return early in that case.
        /// </summary>
        private SaveContainer CurrentSaveMeta { get; set; }

        #endregion

        #region MonoBehaviour
        

        #endregion

        #region public methods

        // Inter system api
        public void OnPanelInitialize()
        {
            // Initialization and refresh do the same full rebuild.
            OnPanelRefresh();
        }

        public void OnPanelRefresh()
		{
            ClearList();
            // The selection is cleared because the row it came from is destroyed.
            CurrentSaveMeta = null;

            List<SaveContainer> saveList = SaveManager.Instance.SaveFileGetAll(SaveManager.Instance.SaveDataPath, "");
            // Newest first by the metadata timestamp; a save with a malformed timestamp makes
            // ParseExact throw and stops the refresh.
            saveList = saveList.OrderByDescending(x => 
            { 
                return DateTime.ParseExact(x.GetEntry<string>("timestamp"), "yyyyMMdd_HHmmss", null); 
            }).ToList();

            // With no saves, no rows are created and the container height is left as it was.
            if (saveList.Count == 0)
                return;

            // Rows are placed by hand rather than by a layout group. Row i sits at y = -i *
            // (itemHeight + SavePadding); with a height of 80 and padding of 10, the third row (i
            // = 2) sits at -180.
            float itemHeight = SaveTemplate.GetComponent<RectTransform>().sizeDelta.y;

            for (int i = 0; i < saveList.Count; i++)
			{
                var obj = Instantiate(SaveTemplate, ContainerSaveList);
                obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -i * (itemHeight + SavePadding));
                obj.GetComponent<UILoadMenuListItem>().OnSetup(saveList[i]);
            }

            // The container is sized to fit all rows, so the scroll area covers them; three rows
            // of 80 with padding 10 give a height of 270.
            float listHeight = saveList.Count * (itemHeight + SavePadding);
            var listRect = ContainerSaveList.GetComponent<RectTransform>();
            listRect.sizeDelta = new Vector2(listRect.sizeDelta.x, listHeight);
            // Both actions stay disabled until a row is picked.
            buttonLoad.interactable = false;
            buttonDelete.interactable = false;
        }

        public void OnSaveSelected(UILoadMenuListItem listObject)
		{
            if (listObject == null)
                return;

            CurrentSaveMeta = listObject.SaveMetadata;

            buttonLoad.interactable = buttonDelete.interactable = listObject != null;
            // The chosen row's button is disabled to mark it as selected, and every other row's
            // button is re-enabled.
            var savesButtons = ContainerSaveList.GetComponentsInChildren<UILoadMenuListItem>();
            foreach (var menuItem in savesButtons)
			{
                var button = menuItem.GetComponentInChildren<Button>();
                button.interactable = menuItem != listObject;
            }
		}

        public void OnLoadGame()
		{
            if (CurrentSaveMeta == null)
                return;

            var menu = GetComponentInParent<UIMainMenu>();
            menu.OnLoadGame(CurrentSaveMeta);
        }

        public void OnDeleteGame()
		{
            if (CurrentSaveMeta == null)
                return;

            var titleString = LocalizationManager.GetString(modalTitleLocaleId);
            var contentString = LocalizationManager.GetString(modalContentLocaleId);
            UIModalWindow.RequestModalWindow(ModalType.Question, this, contentString, titleString);
        }
        #endregion

        #region private methods

        void ClearList()
		{
            // Walks backwards from the last child; Destroy is deferred to the end of the frame, so
            // the old children are still present during the current frame.
            for (int i = ContainerSaveList.childCount - 1; i >= 0; i--)
            {
                GameObject.Destroy(ContainerSaveList.GetChild(i).gameObject);
            }
        }


		#endregion

		#region MonoBehaviour events

        /// <summary>
        /// The response id is not checked, and Cancel leaves the selection as it was.
        /// </summary>
        void IModalWindowListener.OnModalResponse(ModalResponse response, string response_id)
		{
            if (response == ModalResponse.Ok)
            {
                if (CurrentSaveMeta == null)
                    return;

                var menu = GetComponentInParent<UIMainMenu>();
                menu.OnDeleteGame(CurrentSaveMeta);
                // The list is rebuilt so the deleted save disappears; this also clears the
                // selection and disables Load and Delete.
                OnPanelRefresh();

                // Any exception from finding the parent menu or from Show is swallowed, so the
                // delete itself is not undone by a display error.
                try
                {
                    GetComponentInParent<UIMainMenu>().Show();
                }
                catch { }
            }
        }
		#endregion

		#region Coroutine


		#endregion
	}

}
