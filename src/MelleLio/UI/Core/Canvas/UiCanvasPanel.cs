/*
 * Panel in a nested UI tree. Setting it up, whether from a canvas or a parent panel, sets up each
 * child panel in turn, so one setup call cascades down the whole serialized hierarchy.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.UI.Core.Canvas
{
    public class UiCanvasPanel : MonoBehaviour
    {
        [Title("UI Canvas Panel")]
        [SerializeField]
        private List<UiCanvasPanel> childPanels;

        public List<UiCanvasPanel> ChildPanels => childPanels;

        public virtual void OnSetup(UICanvas parent)
        {
            ShowChilds();
        }

        public virtual void OnSetup(UiCanvasPanel parent)
        {
            ShowChilds();
        }

        /// <summary>
        /// Empty by default; subclasses override it to redraw their content.
        /// </summary>
        public virtual void OnRefresh()
        {
        }

        protected void ShowChilds()
        {
            ChildPanels.ForEach(delegate(UiCanvasPanel x)
            {
                x.OnSetup(this);
            });
        }
    }
}
