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

        private static UIHUDNotificationQueue instance;

        [Title("HUD Notification Queue")]
        [SerializeField]
        private NotificationQueueDirection direction = NotificationQueueDirection.BOTTOM_TO_TOP;

        [SerializeField]
        private GameObject notificationTemplate;

        [SerializeField]
        private float notificationDuration;

        public Canvas hudCanvas;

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
            while (!base.gameObject.activeInHierarchy)
            {
                yield return new WaitForSeconds(0.1f);
            }
            notification.transform.SetParent(base.transform);
            notification.Show(false);
            yield return new WaitForSeconds(NotificationDuration);
            notification.Hide(false);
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
            TransformUtil.DestroyAllChildren(base.transform);
            for (int i = 0; i < 16; i++)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate(NotificationTemplate);
                RectTransform component = gameObject.GetComponent<RectTransform>();
                UIView component2 = gameObject.GetComponent<UIView>();
                component.SetParent(base.transform.parent);
                component.localScale = new Vector3(1f, 1f, 1f);
                component2.ViewCategory = "Custom";
                component2.ViewName = gameObject.GetInstanceID() + "-notification";
                NotificationPool.Add(gameObject.GetComponent<UIHUDNotificationInstance>());
                component2.Hide(instant: true);
            }
        }

        protected void Update()
        {
            float num = (hudCanvas.enabled ? hudOffset : 0f);
            for (int i = 0; i < base.transform.childCount; i++)
            {
                if (Direction == NotificationQueueDirection.BOTTOM_TO_TOP)
                {
                    RectTransform component = base.transform.GetChild(base.transform.childCount - i - 1).GetComponent<RectTransform>();
                    component.anchorMax = (component.anchorMin = new Vector2(0.5f, 0f));
                    component.pivot = new Vector2(0.5f, 0f);
                    component.anchoredPosition = new Vector2(0f, (float)(base.transform.childCount - i - 1) * component.rect.height + num);
                    component.sizeDelta = new Vector2(RectTransformInstance.sizeDelta.x, component.sizeDelta.y);
                    continue;
                }
                RectTransform component2 = base.transform.GetChild(base.transform.childCount - i - 1).GetComponent<RectTransform>();
                component2.anchorMax = (component2.anchorMin = new Vector2(0.5f, 1f));
                component2.pivot = new Vector2(0.5f, 1f);
                component2.anchoredPosition = new Vector2(0f, (float)(-(base.transform.childCount - i - 1)) * component2.rect.height + num);
                component2.sizeDelta = new Vector2(RectTransformInstance.sizeDelta.x, component2.sizeDelta.y);
            }
        }
    }
}
