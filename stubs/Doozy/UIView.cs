// Stand-in for Doozy's UIView: shows and hides over its fade timing on the loop (unscaled time), keeping its state, start events and Canvas.
using System;
using DG.Tweening;
using UnityEngine;

namespace Doozy.Engine.UI
{
    public class UIView : MonoBehaviour
    {
        public static class VisibilityState
        {
            public const Doozy.Engine.UI.VisibilityState Visible = Doozy.Engine.UI.VisibilityState.Visible;
        }

        public string ViewCategory;
        public string ViewName;
        public UIViewBehavior ShowBehavior = new UIViewBehavior();
        public UIViewBehavior HideBehavior = new UIViewBehavior();
        // Stand-in for the view's "at start" setting in its scene: hidden until shown.
        public bool StartHidden;

        [NonSerialized] private Doozy.Engine.UI.VisibilityState visibility = Doozy.Engine.UI.VisibilityState.NotVisible;
        [NonSerialized] private Tweener transition;
        [NonSerialized] private float progress;
        [NonSerialized] private Canvas canvas;

        public Doozy.Engine.UI.VisibilityState Visibility
        {
            get { return visibility; }
        }

        public bool IsVisible
        {
            get { return visibility == Doozy.Engine.UI.VisibilityState.Visible; }
        }

        [field: NonSerialized] public bool IsLoopAnimationPlaying { get; private set; }

        public Canvas Canvas
        {
            get
            {
                if (canvas == null)
                {
                    canvas = GetComponent<Canvas>();
                    if (canvas == null)
                    {
                        canvas = gameObject.AddComponent<Canvas>();
                    }
                }
                return canvas;
            }
        }

        private void Awake()
        {
            visibility = StartHidden ? Doozy.Engine.UI.VisibilityState.NotVisible : Doozy.Engine.UI.VisibilityState.Visible;
            progress = StartHidden ? 0f : 1f;
            if (StartHidden)
            {
                Canvas.enabled = false;
            }
        }

        private void OnDestroy()
        {
            if (transition != null)
            {
                transition.Kill();
            }
        }

        /// <summary>
        /// This stub ignores muteSound and plays no sound on Show or Hide, unlike Doozy, whose view
        /// behaviours can play a sound.
        /// </summary>
        public void Show(bool instant = false, bool muteSound = false)
        {
            bool wasActive = gameObject.activeInHierarchy;
            gameObject.SetActive(true);
            if (wasActive && (visibility == Doozy.Engine.UI.VisibilityState.Visible || visibility == Doozy.Engine.UI.VisibilityState.Showing))
            {
                if (instant && visibility == Doozy.Engine.UI.VisibilityState.Showing)
                {
                    Finish();
                }
                return;
            }
            if (!wasActive)
            {
                progress = 0f;
            }
            Canvas.enabled = true;
            Begin(ShowBehavior, Doozy.Engine.UI.VisibilityState.Showing, 1f, instant);
        }

        public void Hide(bool instant = false, bool muteSound = false)
        {
            if (visibility == Doozy.Engine.UI.VisibilityState.NotVisible || visibility == Doozy.Engine.UI.VisibilityState.Hiding)
            {
                if (instant && visibility == Doozy.Engine.UI.VisibilityState.Hiding)
                {
                    Finish();
                }
                return;
            }
            Begin(HideBehavior, Doozy.Engine.UI.VisibilityState.Hiding, 0f, instant);
        }

        /// <summary>
        /// This stub only sets a flag and nothing animates, unlike Doozy, which plays the view's
        /// loop animation.
        /// </summary>
        public void StartLoopAnimation()
        {
            IsLoopAnimationPlaying = true;
        }

        public void StopLoopAnimation()
        {
            IsLoopAnimationPlaying = false;
        }

        private void Begin(UIViewBehavior behavior, Doozy.Engine.UI.VisibilityState state, float target, bool instant)
        {
            if (transition != null)
            {
                transition.Kill();
                transition = null;
            }
            visibility = state;
            if (!instant && behavior.Animation.TotalDuration > 0f)
            {
                // This stub uses only the fade timing and tweens a private number without touching
                // the view's look, unlike Doozy, which animates the view with move, rotate, scale
                // and fade.
                transition = DOTween.To(() => progress, value => progress = value, target, behavior.Animation.Fade.Duration)
                    .SetDelay(behavior.Animation.Fade.StartDelay)
                    .SetUpdate(true)
                    .OnComplete(Finish);
            }
            behavior.OnStart.Event.Invoke();
            if (transition == null && visibility == state)
            {
                Finish();
            }
        }

        private void Finish()
        {
            if (transition != null)
            {
                transition.Kill();
                transition = null;
            }
            if (visibility == Doozy.Engine.UI.VisibilityState.Showing)
            {
                visibility = Doozy.Engine.UI.VisibilityState.Visible;
                progress = 1f;
            }
            else if (visibility == Doozy.Engine.UI.VisibilityState.Hiding)
            {
                visibility = Doozy.Engine.UI.VisibilityState.NotVisible;
                progress = 0f;
                Canvas.enabled = false;
            }
        }
    }
}
