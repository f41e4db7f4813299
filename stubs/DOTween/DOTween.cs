// Stands in for DOTween (Demigiant's tween engine): the DOTween and DOVirtual entry points and the
// list of running tweens, ticked once a frame by UnityHost.Engine.RunFrame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityHost;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static void Register(Tween t)
        {
            tweens.Add(t);
        }

        /// <summary>Capacity is only a memory hint in DOTween; nothing to do here.</summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        /// <summary>Called by the frame driver after Update and the coroutines, with the frame's scaled
        /// and unscaled times. Tweens made during the tick start on the next one.</summary>
        internal static void ManualTick(float deltaTime, float unscaledDeltaTime)
        {
            // New zero-length tweens (DOFade(0, 0)) are settings made at once: they go first, so a
            // sequence made just before them starts from the values they set.
            foreach (Tween t in tweens.OrderBy(t => IsInstant(t) ? 0 : 1).ToList())
            {
                if (!t.active || t.parent != null)
                {
                    continue;
                }
                bool ok = false;
                Engine.Guard(() =>
                {
                    t.Tick(deltaTime, unscaledDeltaTime);
                    ok = true;
                });
                if (!ok)
                {
                    t.Die();
                }
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        private static bool IsInstant(Tween t)
        {
            return t is Tweener && !t.ticked && t.delay <= 0f && t.Duration <= 0f;
        }

        /// <summary>Called when the engine is reset: every tween stops, no callback runs.</summary>
        internal static void KillAllInternal()
        {
            foreach (Tween t in tweens)
            {
                t.active = false;
                t.OnDie();
            }
            tweens.Clear();
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls back after the delay, in unscaled time unless ignoreTimeScale is false.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = new Sequence().AppendInterval(delay).AppendCallback(callback);
            s.isIndependentUpdate = ignoreTimeScale;
            return s;
        }
    }
}
