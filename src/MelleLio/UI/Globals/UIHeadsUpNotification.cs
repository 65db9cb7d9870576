/*
 * Shows short two-line notifications one after another, each for Duration seconds of real time.
 * ShowHeadsUpNotification appends to a list and starts the display coroutine only if none is
 * already running. A non-null QueueRoutine marks a running chain. Each pass of the coroutine waits
 * until the object is active, shows the head entry and removes it, waits, and hides the view. It
 * then starts a fresh coroutine for the next entry or clears QueueRoutine so a later call can
 * start a new chain. CancelQueue drops pending entries and hides the view at once.
 */
using System.Collections;
using System.Collections.Generic;
using Doozy.Engine.UI;
using UnityEngine;
using TMPro;

namespace MelleLio.UI.Globals
{
    public class UIHeadsUpNotification : MonoBehaviour
    {
        public class Notification
        {
            public string title;
            public string text;

            public Notification(string title, string text)
			{
                this.title = title;
                this.text = text;
            }
        }

        #region Unity Inspector public variables
        [SerializeField] private UIView uiView;
        [SerializeField] private TextMeshProUGUI uiLabel;
        [SerializeField] private TextMeshProUGUI uiLabelSubtext;
        [SerializeField] private float duration;
        #endregion

        #region Unity Inspector private variables


        #endregion

        #region public variables
        private static UIHeadsUpNotification instance;
        /// <summary>
        /// Falls back to a scene search only until an instance registers itself in OnEnable.
        /// </summary>
        public static UIHeadsUpNotification Instance
        {
			get
			{
                if (instance == null)
				{
                    instance = FindObjectOfType<UIHeadsUpNotification>();
                }
                return instance;
            }
		}

        // Unity Inspector variables references
        public UIView UiView { get { return uiView; } }
        public TextMeshProUGUI UiLabel { get { return uiLabel; } }
        public float Duration { get { return duration; } }
        #endregion

        #region private variables
        private Coroutine QueueRoutine { get; set; }
        private List<Notification> NotificationQueue { get; set; }
        #endregion

        #region MonoBehaviour
        /// <summary>
        /// Re-enabling starts from an empty queue with no running chain, since Unity stops a
        /// MonoBehaviour's coroutines when its object is deactivated.
        /// </summary>
        private void OnEnable()
        {
            instance = this;
            NotificationQueue = new List<Notification>();
            QueueRoutine = null;
        }

        private void Start()
        {
            QueueRoutine = null;
            // Hide(true) hides instantly, so the view does not play its hide animation on load.
            UiView.Hide(true);
        }
        #endregion

        #region public methods
        public void ShowHeadsUpNotification(string text, string subtext = "")
		{
            // The first argument becomes the title and subtext becomes the second line, which
            // stays hidden when empty.
            Notification headsUp = new Notification(text, subtext);
            NotificationQueue.Add(headsUp);

            // A running chain will pick up the new entry after the current one; starting a second
            // coroutine would show two entries at once.
            if (QueueRoutine != null)
            {
                return;
            }
            else
            {
                QueueRoutine = StartCoroutine(QueueRoutineTask());
            }
        }
        #endregion

        #region private methods

        private IEnumerator QueueRoutineTask()
		{
            // Polls every 0.1 scaled seconds until the object is active in the hierarchy.
            while (!gameObject.activeInHierarchy)
            {
                yield return new WaitForSeconds(0.1f);
            }

            Notification headsUp = NotificationQueue[0];
            uiLabel.text = headsUp.title;
            uiLabelSubtext.text = headsUp.text;
            uiLabelSubtext.gameObject.SetActive(headsUp.text != "");
            // The entry is removed as it is shown, so the list holds only notifications not yet
            // displayed.
            NotificationQueue.RemoveAt(0);
            UiView.Show();
            // Real time keeps the notification timing even while the game's time scale is paused.
            yield return new WaitForSecondsRealtime(Duration);

            UiView.Hide(false);


            if (NotificationQueue.Count > 0)
            {
                // The next entry starts as soon as the hide animation begins, with each entry
                // handled by a new coroutine.
                QueueRoutine = StartCoroutine(QueueRoutineTask());
            }
            else
            {
                QueueRoutine = null;
            }
        }

        /// <summary>
        /// Does not stop a running coroutine or reset QueueRoutine; the current chain finishes its
        /// wait and then clears QueueRoutine, because the list is now empty.
        /// </summary>
        public void CancelQueue()
		{
            NotificationQueue.Clear();
            UiLabel.text = string.Empty;
            uiLabelSubtext.text = string.Empty;
            UiView.Hide(true);
		}

        #endregion

        #region MonoBehaviour events

        #endregion

        #region Coroutine


        #endregion
    }
}
