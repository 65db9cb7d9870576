// Stand-in for Doozy's UIButton: ExecuteClick raises its OnClick event; nothing is animated.
using UnityEngine;

namespace Doozy.Engine.UI
{
    public class UIButton : MonoBehaviour
    {
        public UIAction OnClick = new UIAction();

        public void ExecuteClick(bool animate)
        {
            OnClick.Event.Invoke();
        }
    }
}
