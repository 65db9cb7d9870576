// Stand-in for DOTween's DOTween class: makes float tweens and runs every live tween on the engine loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tweener> tweens = new List<Tweener>();
        private static bool hooked;

        /// <summary>
        /// DOTween's To takes DOGetter and DOSetter delegates; this stub takes Func and Action
        /// instead.
        /// </summary>
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            if (!hooked)
            {
                hooked = true;
                EngineHost.BeforeUpdate += Tick;
                EngineHost.Resetting += KillAll;
            }
            Tweener tween = new Tweener(getter, setter, endValue, duration);
            tweens.Add(tween);
            return tween;
        }

        private static void Tick()
        {
            foreach (Tweener tween in tweens.ToArray())
            {
                tween.Advance(Time.deltaTime, Time.unscaledDeltaTime);
            }
            tweens.RemoveAll(t => !t.Active);
        }

        private static void KillAll()
        {
            foreach (Tweener tween in tweens)
            {
                tween.Kill();
            }
            tweens.Clear();
        }
    }
}
