/*
 * A ScrollRect with dragging disabled, which resets itself to the top whenever its parent UIView
 * starts showing.
 */
using Doozy.Engine.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public class UIScrollView : ScrollRect {
    /// <summary>
    /// These empty overrides swallow the drag events, so pointer dragging never moves the content.
    /// </summary>
    public override void OnBeginDrag(PointerEventData eventData) { }

    public override void OnDrag(PointerEventData eventData) { }

    public override void OnEndDrag(PointerEventData eventData) { }

    protected override void Start() {
        base.Start();

        var canvas = GetComponentInParent<UIView>();

        if (canvas == null) {
            return;
        }

        // Removing first keeps only one OnCanvasShow subscription on the view's show-start event.
        canvas.ShowBehavior.OnStart.Event.RemoveListener(OnCanvasShow);
        canvas.ShowBehavior.OnStart.Event.AddListener(OnCanvasShow);
    }

    public void OnCanvasShow() {
        // In ScrollRect a vertical normalized position of 1 is the top; the scrollbar and the
        // content's anchored y are set to match.
        verticalNormalizedPosition = 1;
        verticalScrollbar.value = 1;
        content.anchoredPosition = new Vector2(content.anchoredPosition.x, 0);
    }
}
