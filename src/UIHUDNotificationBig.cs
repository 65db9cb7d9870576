/*
 * Shows queued notifications one at a time. Each AddNotification call appends a descriptor and, if
 * no routine is running, starts a coroutine. The coroutine shows the head item, waits the
 * configured duration plus the view's hide fade, and then removes the item. A null QueueRoutine
 * marks the queue as idle, and OnEnable restarts processing for any items still left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;
using MelleLio.Game.Survivor.Equipment;

public class UIHUDNotificationBig : MonoBehaviour
{
    private static UIHUDNotificationBig instance = null;
    public static UIHUDNotificationBig Instance
    {
        get
        { // Lazy load Singleton
            if (instance == null)
                instance = FindObjectOfType<UIHUDNotificationBig>();
            return instance;
        }
    }

    [TitleAttribute("HUD Notification Queue")]
    [SerializeField]
    private float notificationDuration = 0f;
    public float NotificationDuration { get { return notificationDuration; } }
    private List<NotifyDescriptor> Queue { get; set; }
    private Coroutine QueueRoutine { get; set; }

    // UI
    [SerializeField]
    private Image uiImage = null;
    [SerializeField]
    private TextMeshProUGUI uiLabel = null;
    [SerializeField]
    private TextMeshProUGUI uiCategoryLabel = null;
    [SerializeField]
    private TextMeshProUGUI uiControlLabel = null;

    private Doozy.Engine.UI.UIView NotificationInstance { get; set; } = null;

    // Public
    [ButtonAttribute]
    public void AddNotification(string text, string category, Sprite icon = null, Color iconColor = default(Color))
    {
        // The default colour (all channels zero) is read as "no colour given" and becomes white,
        // so an explicit transparent black also becomes white.
        if (iconColor == default(Color))
        {
            iconColor = Color.white;
        }
        
        if (NotificationInstance == null)
        {
            NotificationInstance = GetComponent<Doozy.Engine.UI.UIView>();
        }
        if (Queue == null)
        {
            Queue = new List<NotifyDescriptor>();
        }

        Queue.Add(new NotifyDescriptor(text, category, icon, iconColor));        
        
        // A new routine starts only while the queue is idle, so two items are never driven at once
        // by this call.
        if (QueueRoutine == null)
        {
            QueueRoutine = StartCoroutine(NotificationRoutine());
        }
    }

    private IEnumerator NotificationRoutine()
    {
        while (Queue.Count > 0)
        {
            while (!gameObject.activeInHierarchy)
            {
                yield return new WaitForSeconds(0.1f);
            }

            uiImage.sprite = Queue[0].icon;
            uiImage.color = Queue[0].color;
            uiImage.enabled = Queue[0].icon != null;
            uiLabel.text = Queue[0].text;
            uiCategoryLabel.text = Queue[0].category;

            NotificationInstance.Show(false);
            yield return new WaitForSeconds(NotificationDuration);
            NotificationInstance.Hide(false);
            // Waiting out the hide fade keeps the next notification from appearing before the
            // previous one has faded.
            yield return new WaitForSeconds(NotificationInstance.HideBehavior.Animation.Fade.Duration);

            // Cleanup
            Queue.RemoveAt(0);
        }

        // Clearing the handle marks the queue idle, so the next AddNotification starts a fresh
        // routine.
        QueueRoutine = null;
    }

    // Lifecycle
    protected void OnEnable()
    {
        if (instance == null)
        {
            instance = this;
        }
        // Resumes items left in the queue. An item whose display was cut off is still at the head
        // and is shown again from the start.
        if (QueueRoutine == null && Queue != null && Queue.Count > 0)
        {
            QueueRoutine = StartCoroutine(NotificationRoutine());
        }
    }

    protected void OnDisable()
    {
        // Clearing the handle lets OnEnable or a later AddNotification start a new routine.
        QueueRoutine = null;
    }

    /// <summary>
    /// Plain record of one queued notification. The colour is stored as given, because the white
    /// substitution happens in AddNotification.
    /// </summary>
    public class NotifyDescriptor
    {
        public string text;
        public string category;
        public Sprite icon;
        public Color color;

        public NotifyDescriptor(string text, string category, Sprite icon = null, Color color = default(Color))
        {
            this.text = text;
            this.category = category;
            this.icon = icon;
            this.color = color;
        }
    }
}
