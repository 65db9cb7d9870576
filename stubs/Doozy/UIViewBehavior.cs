// Stand-in for Doozy's UIView show/hide behaviour data: the animation timing and the event raised when it starts.
using System;
using Doozy.Engine.UI.Animation;
using UnityEngine.Events;

namespace Doozy.Engine.UI
{
    [Serializable]
    public class UIViewBehavior
    {
        public UIAnimation Animation = new UIAnimation();
        public UIAction OnStart = new UIAction();
    }

    [Serializable]
    public class UIAction
    {
        public UnityEvent Event = new UnityEvent();
    }
}
