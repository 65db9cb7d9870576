/*
 * Keeps a first-in, first-out queue of modal dialog requests and shows them one at a time in a
 * single window. The static RequestModalWindow overloads add to the queue of the shared instance.
 * Only the first request to reach an empty queue is displayed straight away. Each Ok or Cancel
 * answer, whether from a button or from an input action polled in Update, goes through OnResponse.
 * OnResponse removes the head entry, notifies that entry's issuer, and then either displays the
 * next entry or hides the view. While the queue is not empty, its head is the dialog on screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Doozy.Engine.UI;
using TMPro;
using Doozy.Engine.UI.Animation;
using Sirenix.OdinInspector;
using UnityEngine.Serialization;

namespace MelleLio.UI.Globals.Modal
{
	#region type defs
	/// <summary>
	/// Holds one dialog request; id is handed back unchanged to the issuer with the answer, so a
	/// listener can tell several of its own requests apart.
	/// </summary>
	public class ModalData
    {
        public string title;
        public string message;
        public string id;
        public ModalType type;
        /// <summary>
        /// May be null, in which case the dialog still shows and is dismissed but no listener hears
        /// the answer.
        /// </summary>
        public IModalWindowListener issuer;

		#region constructors
        /// <summary>
        /// Title and id default to empty strings, so a plain notice needs only a type, an issuer
        /// and a message.
        /// </summary>
        public ModalData(ModalType type, IModalWindowListener issuer, string message, string title = "", string id = "")
        {
            this.title = title;
            this.message = message;
            this.type = type;
            this.issuer = issuer;
            this.id = id;
        }
		#endregion
    }
    #endregion
    public class UIModalWindow : MonoBehaviour
    {
        #region Unity Inspector public variables


        #endregion

        #region Unity Inspector private variables
        [SerializeField] private TextMeshProUGUI labelTitle;
        [SerializeField] private TextMeshProUGUI labelMessage;
        [SerializeField] private Button buttonOk;
        [SerializeField] private Button buttonCancel;
        #endregion

        #region public variables
        private static UIModalWindow instance;
        /// <summary>
        /// Falls back to a scene search only while no window has registered itself in OnEnable.
        /// </summary>
        public static UIModalWindow Instance 
        { 
            get 
            { 
                if(instance == null)
				{ 
                    instance = FindObjectOfType<UIModalWindow>();
                }
                return instance;
            } 
        }
        #endregion

        #region private variables

        #endregion

        #region Shortcuts

        public static void RequestModalWindow(ModalData modalData)
        {
            UIModalWindow.Instance.AddModalToQueue(modalData);
        }

        public static void RequestModalWindow(ModalType type, IModalWindowListener issuer, string message, string title = "", string id = "")
        {
            UIModalWindow.Instance.AddModalToQueue(
                                new ModalData(type, issuer, message, title, id));
        }

		#endregion


		#region MonoBehaviour
		/// <summary>
		/// The most recently enabled window replaces any earlier reference, including one found by
		/// the scene search.
		/// </summary>
		private void OnEnable()
        {
            instance = this;
        }

        #endregion

        #region public methods

        #endregion

        #region private methods

        /// <summary>
        /// Index 0 is the dialog currently displayed; later entries wait their turn in arrival
        /// order.
        /// </summary>
        private List<ModalData> ModalQueue { get; set; } = new List<ModalData>();
        private Doozy.Engine.UI.UIView ViewInstance { get; set; }

        /// <summary>
        /// Input is ignored while no dialog is queued. Submit and escape are checked separately, so
        /// if both fire in one frame, submit answers the head and escape then cancels the dialog
        /// that replaced it.
        /// </summary>
        private void Update()
        {
            if (ModalQueue.Count > 0)
            {
                if (Control.ListenActionStart("ui_skip") || Control.ListenActionStart("ui_submit"))
                {
                    OnSubmit();
                }

                if (Control.ListenActionStart("ui_escape"))
                {
                    OnEscape();
                }
            }
        }

        [ButtonAttribute("Test")]
        void AddModalToQueue(ModalData data)
        {
            ModalQueue.Add(data);

            // Setup runs only when the queue goes from empty to one entry; otherwise the visible
            // dialog stays until it is answered.
            if(ModalQueue.Count == 1)
			{
                SetupPanel(data);
            }
        }

        void SetupPanel(ModalData data)
		{
            // The UIView is looked up once, on first display, and reused.
            if(ViewInstance == null)
				ViewInstance = GetComponent<Doozy.Engine.UI.UIView>();

            labelMessage.text = data.message;
            labelTitle.text = data.title;

            // Clearing the listeners first keeps the previous dialog's handlers, which captured
            // its id, from firing a second response.
            buttonOk.onClick.RemoveAllListeners();
            buttonCancel.onClick.RemoveAllListeners();

            buttonOk.onClick.AddListener(() => { OnResponse(ModalResponse.Ok, data.id); });
            buttonCancel.onClick.AddListener(() => { OnResponse(ModalResponse.Cancel, data.id); });

            buttonOk.gameObject.SetActive(true);
            // Only Question dialogs offer Cancel; other types show just Ok, though escape still
            // sends Cancel through OnEscape.
            buttonCancel.gameObject.SetActive(data.type == ModalType.Question);

            ViewInstance.Show();
            // Forces the layout group's rect to resize to the new text immediately instead of
            // waiting for the next layout pass; a LayoutGroup must exist under the view.
            LayoutRebuilder.ForceRebuildLayoutImmediate(ViewInstance.GetComponentInChildren<LayoutGroup>().GetComponent<RectTransform>());
        }

        void OnResponse(ModalResponse response, string id)
		{
            // Discard current
            var value = ModalQueue[0];
            // The head is removed before the issuer is called, so a dialog the issuer queues from
            // its callback lands behind any waiting ones, or is shown at once if the queue is now
            // empty.
            ModalQueue.RemoveAt(0);

            if (value.issuer != null)
                value.issuer.OnModalResponse(response, id);

            if (ModalQueue.Count > 0)
            {
                SetupPanel(ModalQueue[0]);
            }
            else
            {
                // The view is hidden only once the queue has drained.
                ViewInstance.Hide();
            }
        }


        /// <summary>
        /// Answers the visible dialog with Cancel and its own id; does nothing when nothing is
        /// queued.
        /// </summary>
        public void OnEscape()
        {
            if (ModalQueue.Count > 0)
            {
                OnResponse(ModalResponse.Cancel, ModalQueue[0].id);
            }
        }

        /// <summary>
        /// Same as OnEscape but answers Ok.
        /// </summary>
        public void OnSubmit()
        {
            if (ModalQueue.Count > 0)
            {
                OnResponse(ModalResponse.Ok, ModalQueue[0].id);
            }
        }

        #endregion

        #region MonoBehaviour events


        #endregion

        #region Coroutine


        #endregion
    }

}
