/*
 * Holds the icon, text and category label of one HUD notification so the notification queue can
 * fill them when it reuses a pooled instance.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelleLio.UI.HUD
{
    public class UIHUDNotificationInstance : MonoBehaviour
    {
        [SerializeField]
        private Image uiImage;

        [SerializeField]
        private TextMeshProUGUI uiLabel;

        [SerializeField]
        private TextMeshProUGUI uiCategoryLabel;

        public Image UiImage => uiImage;

        public TextMeshProUGUI UiLabel => uiLabel;

        public TextMeshProUGUI UiCategoryLabel => uiCategoryLabel;
    }
}
