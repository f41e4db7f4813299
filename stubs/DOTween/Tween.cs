// Stands in for DOTween (Demigiant's tween engine): Tween, Tweener and the value tweener behind
// every shortcut, with real timing (delay, loops, ease, lazy start values, callbacks).
using System;
using UnityHost;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease;
        internal bool isIndependentUpdate;
        internal bool isRelative;
        internal object target;
        internal TweenCallback onComplete;

        internal Sequence parent;
        internal bool active = true;
        internal bool ticked;
        internal bool started;
        internal bool completed;
        internal float elapsed;

        internal Tween(Ease defaultEase)
        {
            ease = defaultEase;
            DOTween.Register(this);
        }

        /// <summary>Length of one loop, without the delay.</summary>
        internal abstract float Duration { get; }

        /// <summary>Length of every loop, without the delay; infinite when looping forever.</summary>
        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : Duration * loops; }
        }

        /// <summary>Captures the start values; called once, when the delay has passed.</summary>
        protected virtual void Startup()
        {
        }

        /// <summary>Shows the given loop at the given time inside it.</summary>
        protected abstract void Apply(int loop, float timeInLoop);

        internal bool TargetGone
        {
            get
            {
                UnityEngine.Object o = target as UnityEngine.Object;
                return !ReferenceEquals(o, null) && o == null;
            }
        }

        /// <summary>Moves to the given time, counted from the tween's start point with its delay included.</summary>
        internal void Goto(float time)
        {
            if (TargetGone)
            {
                // Safe mode: a tween whose target was destroyed is dropped without a word.
                if (parent == null)
                {
                    Die();
                }
                else
                {
                    completed = true;
                }
                return;
            }
            if (time < delay)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            float local = time - delay;
            float one = Duration;
            // The end is reached up to float noise, so summed frame times do not miss it by a tick.
            bool end = loops >= 0 && local >= one * loops - 1e-5f * Math.Max(1f, one * loops);
            int loop = end ? loops - 1 : one > 0f ? (int)(local / one) : 0;
            float timeInLoop = end ? one : Math.Max(0f, local - loop * one);
            Apply(loop, timeInLoop);
            if (end && !completed && active)
            {
                completed = true;
                Call(onComplete);
            }
        }

        internal void Tick(float deltaTime, float unscaledDeltaTime)
        {
            ticked = true;
            elapsed += isIndependentUpdate ? unscaledDeltaTime : deltaTime;
            Goto(elapsed);
            if (active && completed)
            {
                Die();
            }
        }

        /// <summary>Jumps to the end, firing OnComplete; a tween that loops forever cannot complete.</summary>
        internal void Complete()
        {
            if (!active || parent != null || completed || loops < 0)
            {
                return;
            }
            elapsed = delay + FullDuration;
            Goto(elapsed);
            if (active && completed)
            {
                Die();
            }
        }

        internal void Kill(bool complete)
        {
            if (!active || parent != null)
            {
                return;
            }
            if (complete)
            {
                Complete();
            }
            Die();
        }

        internal void Die()
        {
            if (!active)
            {
                return;
            }
            active = false;
            OnDie();
        }

        internal virtual void OnDie()
        {
        }

        /// <summary>Makes a nested tween play again in its sequence's next loop, keeping its start values.</summary>
        internal virtual void Rewind()
        {
            completed = false;
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback != null)
            {
                Engine.Guard(() => callback());
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() : base(Ease.OutQuad)
        {
        }
    }

    /// <summary>Tweens one value through a getter and a setter.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly T endValue;
        private readonly float duration;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, T> add;
        private readonly Func<T, T, T> resolveEnd;
        private T from, to;

        /// <summary>lerp must not clamp (back eases overshoot); resolveEnd, if given, turns the end value
        /// into the one to reach from the start (shortest rotation).</summary>
        internal ValueTweener(object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> resolveEnd = null)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Math.Max(0f, duration);
            this.lerp = lerp;
            this.add = add;
            this.resolveEnd = resolveEnd;
        }

        internal override float Duration
        {
            get { return duration; }
        }

        protected override void Startup()
        {
            from = getter();
            to = isRelative ? add(from, endValue) : resolveEnd != null ? resolveEnd(from, endValue) : endValue;
        }

        protected override void Apply(int loop, float timeInLoop)
        {
            float t = duration > 0f ? timeInLoop / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1f - t;
            }
            float e = EaseCurve.Evaluate(ease, t);
            setter(e == 1f ? to : e == 0f ? from : lerp(from, to, e));
        }
    }
}
