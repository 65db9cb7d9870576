// Stand-in for Doozy's UIAnimation: the fade timing of a view's show or hide; nothing is drawn.
using System;

namespace Doozy.Engine.UI.Animation
{
    [Serializable]
    public class UIAnimation
    {
        public Fade Fade = new Fade();

        public float TotalDuration
        {
            get { return Fade.Enabled ? Fade.StartDelay + Fade.Duration : 0f; }
        }
    }

    [Serializable]
    public class Fade
    {
        public bool Enabled = true;
        public float StartDelay;
        public float Duration = 0.5f;
    }
}
