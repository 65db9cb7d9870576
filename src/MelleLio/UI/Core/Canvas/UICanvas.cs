/*
 * When the sibling Doozy UIView starts showing, this component runs OnSetup on each panel in its
 * serialized list, so the panels set themselves up every time the canvas is shown.
 */
using Doozy.Engine.UI;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.UI.Core.Canvas
{
    /// <summary>
    /// Script to be attached on a UI document object in a scene.
    /// </summary>
    public class UICanvas : MonoBehaviour
    {
        [Title("UI Canvas View")]
        [SerializeField]
        private List<UiCanvasPanel> childPanels;

        public List<UiCanvasPanel> ChildPanels => childPanels;

        private void OnEnable()
        {
            UIView view = GetComponent<UIView>();
            if (view != null)
            {
                // Removing the listener before adding it keeps a single subscription. Without
                // this, every re-enable of the object would add another call to OnCanvasShow.
                view.ShowBehavior.OnStart.Event.RemoveListener(OnCanvasShow);
                view.ShowBehavior.OnStart.Event.AddListener(OnCanvasShow);
            }
            else
            {
                UnityEngine.Debug.LogWarning("[UI Canvas] Canvas enabled with no UI VIew - " + base.gameObject.name);
            }
        }

        public void OnCanvasShow()
        {
            ChildPanels.ForEach(delegate(UiCanvasPanel x)
            {
                x.OnSetup(this);
            });
        }
    }
}
