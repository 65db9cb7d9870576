/*
 * Shows short HUD notifications from a pool of 16 template copies that are created hidden next to
 * this object. AddNotification reuses a view that is not visible, fills its icon and labels, and
 * starts a coroutine that moves it under this object, shows it for NotificationDuration, hides it
 * and, after the fade, moves it back out. Update stacks the current children every frame, so only
 * notifications inside that window are laid out.
 */
using Doozy.Engine.UI;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.UI.HUD
{
    public class UIHUDNotificationQueue : MonoBehaviour
    {
        public enum NotificationQueueDirection
        {
            TOP_TO_BOTTOM,
            BOTTOM_TO_TOP
        }

        /// <summary>
        /// Set by the first queue to be enabled or by the first Instance lookup; later queues never
        /// replace it.
        /// </summary>
        private static UIHUDNotificationQueue instance;

        [Title("HUD Notification Queue")]
        [SerializeField]
        private NotificationQueueDirection direction = NotificationQueueDirection.BOTTOM_TO_TOP;

        [SerializeField]
        private GameObject notificationTemplate;

        [SerializeField]
        private float notificationDuration;

        public Canvas hudCanvas;

        /// <summary>
        /// Added to every notification's vertical position only while hudCanvas is enabled.
        /// </summary>
        public float hudOffset;

        public static UIHUDNotificationQueue Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = UnityEngine.Object.FindObjectOfType<UIHUDNotificationQueue>();
                }
                return instance;
            }
        }

        public NotificationQueueDirection Direction => direction;

        public GameObject NotificationTemplate => notificationTemplate;

        public float NotificationDuration => notificationDuration;

        public RectTransform RectTransformInstance { get; set; }

        /// <summary>
        /// Null until OnEnable first runs, so AddNotification cannot be used before then.
        /// </summary>
        private List<UIHUDNotificationInstance> NotificationPool { get; set; }

        [Button]
        public void test()
        {
            for (int i = 0; i < 8; i++)
            {
                AddNotification("lalala", (i % 2 == 0) ? "ohoho" : string.Empty);
            }
        }

        public void AddNotification(string text, string category = "", Sprite icon = null)
        {
            // Only a view whose Visibility is NotVisible can be reused. When none is free, the
            // notification is dropped silently.
            UIHUDNotificationInstance uIHUDNotificationInstance = NotificationPool.Find((UIHUDNotificationInstance x) => x.GetComponent<UIView>().Visibility == VisibilityState.NotVisible);
            if (!(uIHUDNotificationInstance == null))
            {
                uIHUDNotificationInstance.UiImage.sprite = icon;
                uIHUDNotificationInstance.UiImage.gameObject.SetActive(icon != null);
                uIHUDNotificationInstance.UiLabel.text = text;
                uIHUDNotificationInstance.UiCategoryLabel.text = category;
                StartCoroutine(NotificationRoutine(uIHUDNotificationInstance.GetComponent<UIView>()));
            }
        }

        private IEnumerator NotificationRoutine(UIView notification)
        {
            // Polls every 0.1 s until the queue is active in the hierarchy.
            while (!base.gameObject.activeInHierarchy)
            {
                yield return new WaitForSeconds(0.1f);
            }
            // Becoming a child puts the notification into the stack that Update lays out. Moving
            // it back to the parent at the end takes it out again.
            notification.transform.SetParent(base.transform);
            notification.Show(false);
            yield return new WaitForSeconds(NotificationDuration);
            notification.Hide(false);
            // Waits for the fade-out so the notification is not pulled out of the stack while it
            // is still fading.
            yield return new WaitForSeconds(notification.HideBehavior.Animation.Fade.Duration);
            notification.transform.SetParent(base.transform.parent);
        }

        protected void OnEnable()
        {
            if (instance == null)
            {
                instance = this;
            }
            if (RectTransformInstance == null)
            {
                RectTransformInstance = GetComponent<RectTransform>();
            }
            // On re-enable, the previous pool is destroyed before a new one is built, so copies do
            // not pile up.
            if (NotificationPool != null)
            {
                foreach (UIHUDNotificationInstance pooled in NotificationPool)
                {
                    if (pooled != null)
                    {
                        UnityEngine.Object.Destroy(pooled.gameObject);
                    }
                }
            }
            NotificationPool = new List<UIHUDNotificationInstance>();
            // Also clears any notifications that were showing, so the stack starts empty.
            TransformUtil.DestroyAllChildren(base.transform);
            for (int i = 0; i < 16; i++)
            {
                GameObject notification = UnityEngine.Object.Instantiate(NotificationTemplate);
                RectTransform rect = notification.GetComponent<RectTransform>();
                UIView view = notification.GetComponent<UIView>();
                // Pooled copies live under the parent rather than under this object, so hidden
                // ones are not counted by Update's layout.
                rect.SetParent(base.transform.parent);
                rect.localScale = new Vector3(1f, 1f, 1f);
                view.ViewCategory = "Custom";
                view.ViewName = notification.GetInstanceID() + "-notification";
                NotificationPool.Add(notification.GetComponent<UIHUDNotificationInstance>());
                // Hidden instantly so every pooled view starts NotVisible and is available to
                // AddNotification.
                view.Hide(instant: true);
            }
        }

        protected void Update()
        {
            float offset = (hudCanvas.enabled ? hudOffset : 0f);
            for (int i = 0; i < base.transform.childCount; i++)
            {
                if (Direction == NotificationQueueDirection.BOTTOM_TO_TOP)
                {
                    // Child index k sits k row heights above the bottom edge. For example, with
                    // three children of height 40 and no offset, indices 0, 1 and 2 get y values
                    // of 0, 40 and 80. Each child's width is copied from the queue's own width.
                    RectTransform upwardRect = base.transform.GetChild(base.transform.childCount - i - 1).GetComponent<RectTransform>();
                    upwardRect.anchorMax = (upwardRect.anchorMin = new Vector2(0.5f, 0f));
                    upwardRect.pivot = new Vector2(0.5f, 0f);
                    upwardRect.anchoredPosition = new Vector2(0f, (float)(base.transform.childCount - i - 1) * upwardRect.rect.height + offset);
                    upwardRect.sizeDelta = new Vector2(RectTransformInstance.sizeDelta.x, upwardRect.sizeDelta.y);
                    continue;
                }
                RectTransform downwardRect = base.transform.GetChild(base.transform.childCount - i - 1).GetComponent<RectTransform>();
                downwardRect.anchorMax = (downwardRect.anchorMin = new Vector2(0.5f, 1f));
                downwardRect.pivot = new Vector2(0.5f, 1f);
                // TOP_TO_BOTTOM anchors to the top edge and places child index k at minus k row
                // heights, plus the same offset.
                downwardRect.anchoredPosition = new Vector2(0f, (float)(-(base.transform.childCount - i - 1)) * downwardRect.rect.height + offset);
                downwardRect.sizeDelta = new Vector2(RectTransformInstance.sizeDelta.x, downwardRect.sizeDelta.y);
            }
        }
    }
}
