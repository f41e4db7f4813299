// Stands in for DOTween (Demigiant's tween engine): Sequence, a timeline of nested tweens and
// callbacks that it alone drives; nested tweens start (and capture their start values) when the
// sequence reaches them.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Item> items = new List<Item>();
        private float minDuration;
        private float lastTweenStart;
        private int lastLoop;

        internal Sequence() : base(Ease.Linear)
        {
        }

        internal override float Duration
        {
            get
            {
                float d = minDuration;
                foreach (Item item in items)
                {
                    if (item.tween != null)
                    {
                        d = Math.Max(d, item.start + item.tween.delay + item.tween.FullDuration);
                    }
                }
                return d;
            }
        }

        public Sequence Append(Tween t)
        {
            return Add(t, Duration);
        }

        /// <summary>Starts the tween with the previously added tween.</summary>
        public Sequence Join(Tween t)
        {
            // Only Add sets lastTweenStart, so a Join after AppendCallback, InsertCallback or
            // AppendInterval still starts at the last tween's position. In DOTween, Join takes the
            // position of the last tween, callback or interval added, and after an interval that
            // is where the interval starts.
            return Add(t, lastTweenStart);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            return Add(t, atPosition);
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return InsertCallback(Duration, callback);
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            if (CanAdd() && callback != null)
            {
                items.Add(new Item { start = atPosition, callback = callback });
                minDuration = Math.Max(minDuration, atPosition);
            }
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            if (CanAdd())
            {
                minDuration = Duration + interval;
            }
            return this;
        }

        private bool CanAdd()
        {
            if (active && !ticked && parent == null)
            {
                return true;
            }
            UnityEngine.Debug.LogWarning("DOTween: a Sequence that has started, is nested or was killed cannot take new elements");
            return false;
        }

        private Sequence Add(Tween t, float atPosition)
        {
            if (t == null || !CanAdd())
            {
                return this;
            }
            if (t == this || !t.active || t.ticked || t.parent != null)
            {
                UnityEngine.Debug.LogWarning("DOTween: only a new, unnested tween can be added to a Sequence");
                return this;
            }
            t.parent = this;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            items.Add(new Item { start = atPosition, tween = t });
            lastTweenStart = atPosition;
            return this;
        }

        protected override void Apply(int loop, float timeInLoop)
        {
            if (loop != lastLoop)
            {
                if (loop > lastLoop)
                {
                    Run(Map(lastLoop, Duration), Forward(lastLoop));
                }
                Rewind();
                lastLoop = loop;
            }
            Run(Map(loop, timeInLoop), timeInLoop >= Duration && Forward(loop));
        }

        private bool Forward(int loop)
        {
            return loopType != LoopType.Yoyo || loop % 2 == 0;
        }

        /// <summary>The sequence's own ease and yoyo remap its timeline.</summary>
        private float Map(int loop, float timeInLoop)
        {
            float d = Duration;
            if (!Forward(loop))
            {
                timeInLoop = d - timeInLoop;
            }
            return ease == Ease.Linear || d <= 0f ? timeInLoop : EaseCurve.Evaluate(ease, timeInLoop / d) * d;
        }

        /// <summary>Brings every element the timeline has reached to the given time, in the order added;
        /// at the end of a loop every element is brought to its own end.</summary>
        private void Run(float time, bool loopEnd)
        {
            foreach (Item item in items.ToArray())
            {
                if (!active)
                {
                    return;
                }
                if (time < item.start && !loopEnd)
                {
                    continue;
                }
                if (item.callback != null)
                {
                    if (!item.fired)
                    {
                        item.fired = true;
                        Call(item.callback);
                    }
                }
                else if (!item.tween.completed)
                {
                    item.tween.Goto(loopEnd ? float.PositiveInfinity : time - item.start);
                }
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            lastLoop = 0;
            foreach (Item item in items)
            {
                item.fired = false;
                item.tween?.Rewind();
            }
        }

        internal override void OnDie()
        {
            foreach (Item item in items)
            {
                if (item.tween != null)
                {
                    item.tween.active = false;
                    item.tween.OnDie();
                }
            }
        }
    }
}
