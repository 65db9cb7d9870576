/*
 * Plays a hover sound when the pointer enters an interactable button inside a visible view, and
 * registers a click sound on that button's clicks.
 */
using Doozy.Engine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButtonSound : MonoBehaviour, IPointerEnterHandler {
    public AudioClip clickClip, hoverClip;

    [Space]
    public AudioSource clickPlayer;
    public Button clickButton;

    private UIView ParentPanel { get; set; }

    public void OnClickSound() {
        clickPlayer.PlayOneShot(clickClip, 0.6f);
    }

    public void OnHoverSound() {
        if (!clickButton.interactable) {
            return;
        }

        if (ParentPanel == null) {
            ParentPanel = GetComponentInParent<UIView>();
        }

        // With no parent UIView found, the sound plays anyway; only a found view that is not
        // Visible suppresses it.
        if (ParentPanel != null && ParentPanel.Visibility != VisibilityState.Visible) {
            return;
        }
        
        // Removing before adding keeps a single OnClickSound listener however many hovers happen.
        clickButton.onClick.RemoveListener(OnClickSound);
        clickButton.onClick.AddListener(OnClickSound);
        clickPlayer.PlayOneShot(hoverClip, 0.25f);
    }

    #region EventSystems

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) {
        OnHoverSound();
    }

    #endregion
}
