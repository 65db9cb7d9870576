/*
 * Base popup that shows or hides its Doozy UIView without instant transitions. The view is looked
 * up lazily on first use unless it was assigned from outside.
 */
using Doozy.Engine.UI;
using UnityEngine;

namespace MelleLio.UI.Core.Canvas
{
    public class UICanvasPopup : MonoBehaviour
    {
        public UIView UiView { get; set; }

        public virtual void Show()
        {
            if (UiView == null)
            {
                UiView = GetComponent<UIView>();
            }
            UiView.Show(false);
        }

        /// <summary>
        /// The data arguments are ignored here, so this behaves exactly like Show() unless a
        /// subclass overrides it.
        /// </summary>
        public virtual void Show(params object[] data)
        {
            if (UiView == null)
            {
                UiView = GetComponent<UIView>();
            }
            UiView.Show(false);
        }

        public virtual void Hide()
        {
            if (UiView == null)
            {
                UiView = GetComponent<UIView>();
            }
            UiView.Hide(false);
        }
    }
}
