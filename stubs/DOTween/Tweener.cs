// Stand-in for DOTween's Tweener: moves a float from its value at start to an end value over a duration (OutQuad, DOTween's default ease), then calls back.
using System;

namespace DG.Tweening
{
    public sealed class Tweener
    {
        private readonly Func<float> getter;
        private readonly Action<float> setter;
        private readonly float endValue;
        private readonly float duration;
        private float startValue;
        private float delay;
        private float elapsed;
        private bool started;
        private bool unscaled;
        private Action onComplete;

        internal Tweener(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            Active = true;
        }

        internal bool Active { get; private set; }

        public Tweener SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tweener SetUpdate(bool isIndependentUpdate)
        {
            unscaled = isIndependentUpdate;
            return this;
        }

        public Tweener OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>
        /// DOTween's Kill takes an optional complete flag that first jumps the tween to its end;
        /// this stub has no such flag and only stops the tween where it is, without calling
        /// OnComplete.
        /// </summary>
        public void Kill()
        {
            Active = false;
        }

        internal void Advance(float deltaTime, float unscaledDeltaTime)
        {
            if (!Active)
            {
                return;
            }
            float dt = unscaled ? unscaledDeltaTime : deltaTime;
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f)
                {
                    return;
                }
                dt = -delay;
                delay = 0f;
            }
            if (!started)
            {
                started = true;
                startValue = getter();
            }
            elapsed += dt;
            if (elapsed >= duration)
            {
                setter(endValue);
                Active = false;
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }
            float t = elapsed / duration;
            setter(startValue + (endValue - startValue) * t * (2f - t));
        }
    }
}
