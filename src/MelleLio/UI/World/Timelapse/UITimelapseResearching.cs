/*
 * A progress panel with its own singleton lookup. Refresh clamps progress to 0..1, fills the image
 * by that amount and writes a rounded percentage: for example, 0.456 gives a fill of 0.456 and
 * "46%", and 1.3 gives 1 and "100%".
 */
using Doozy.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelleLio.UI.World.Timelapse
{
    public class UITimelapseResearching : MonoBehaviour
    {
        [SerializeField] private UIView uiView;
        [SerializeField] private TextMeshProUGUI uiTitleLabel;
        [SerializeField] private TextMeshProUGUI uiProgressLabel;
        [SerializeField] private Image uiProgressFill;

        private static UITimelapseResearching instance;

        public static UITimelapseResearching Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<UITimelapseResearching>();
                }
                return instance;
            }
        }

        public UIView UiView => uiView;

        public void Show(string title)
        {
            uiTitleLabel.text = title;
            // Resets before showing so the bar never opens on the previous run's fill.
            Refresh(0f);
            UiView.Show();
        }

        public void Refresh(float progress)
        {
            progress = Mathf.Clamp01(progress);
            uiProgressFill.fillAmount = progress;
            // Mathf.RoundToInt sends halves to the even number, so 0.125 shows as "12%".
            uiProgressLabel.text = Mathf.RoundToInt(progress * 100f) + "%";
        }

        public void Hide()
        {
            UiView.Hide();
        }
    }
}
