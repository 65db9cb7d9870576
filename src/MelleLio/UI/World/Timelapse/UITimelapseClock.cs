/*
 * Base of the clock panels: Show and Hide pass through to the assigned Doozy UIView. Refresh
 * writes the text form of EnvironmentCore.Instance into the label and does nothing while either is
 * missing. Nothing here refreshes on its own, so the label changes only when Refresh is called.
 */
using Doozy.Engine.UI;
using MelleLio.Engine.Environment;
using TMPro;
using UnityEngine;

namespace MelleLio.UI.World.Timelapse
{
    // A full-screen panel shown while time runs fast, with the in-game clock ticking on it.
    public abstract class UITimelapseClock : MonoBehaviour
    {
        [SerializeField] private UIView uiView;
        [SerializeField] private TextMeshProUGUI uiTimeLabel;

        public UIView UiView => uiView;

        public void Show()
        {
            UiView.Show();
        }

        public void Refresh()
        {
            EnvironmentCore core = EnvironmentCore.Instance;
            if (core == null || uiTimeLabel == null)
            {
                return;
            }
            uiTimeLabel.text = core.ToString();
        }

        public void Hide()
        {
            UiView.Hide();
        }
    }
}
