// Stand-in for DOTween (DG.Tweening): tweens, tweeners, sequences and their settings.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    /// <summary>
    /// A tween's clock is its position: seconds since (re)start, delay included, up to
    /// delay + duration * loops. Going to a position writes the value and raises the callbacks.
    /// </summary>
    public abstract class Tween
    {
        public object id;
        public object target;
        internal float delay, duration, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool active = true, playing = true, backwards, started, completed, autoKill = true;
        internal Sequence parent;
        /// <summary>
        /// Only OnStart, OnUpdate, OnComplete and OnKill can set these callbacks here; DOTween also
        /// has OnPlay, OnPause, OnRewind and OnStepComplete.
        /// </summary>
        internal TweenCallback onStart, onUpdate, onComplete, onKill;

        /// <summary>
        /// Each tween here is a new object registered with the manager; DOTween can instead reuse
        /// tweens from a pool when recycling is on.
        /// </summary>
        internal Tween() { TweenManager.Add(this); }

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        internal virtual void Startup() { }

        /// <summary>Writes the state at localTime, the time inside the current loop.</summary>
        internal abstract void Apply(float localTime, bool fire);

        internal void Goto(float pos, bool fire)
        {
            if (!active) return;
            float full = FullDuration;
            position = pos < 0 ? 0 : pos > full ? full : pos;
            if (!started && (position > delay || position >= full))
            {
                started = true;
                Startup();
                if (fire && onStart != null) { onStart(); if (!active) return; }
            }
            if (started)
            {
                float t = Math.Max(0, position - delay), local = t;
                if (duration > 0)
                {
                    int i = (int)(t / duration);
                    if (loops > 0 && i >= loops) i = loops - 1;
                    local = t - i * duration;
                    if (loopType == LoopType.Yoyo && i % 2 == 1) local = duration - local;
                }
                Apply(local, fire);
                if (fire && onUpdate != null) { onUpdate(); if (!active) return; }
            }
            bool end = position >= full;
            if (end && !completed) { completed = true; if (fire && onComplete != null) onComplete(); }
            else if (!end) completed = false;
        }

        internal void Step(float dt)
        {
            if (!playing) return;
            if (TargetGone) { Kill(); return; }
            if (!backwards)
            {
                Goto(position + dt, true);
                if (active && completed) { playing = false; if (autoKill) Kill(); }
            }
            else
            {
                Goto(Math.Max(Math.Min(delay, position), position - dt), true);
                if (position <= delay) playing = false;
            }
        }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) { Complete(); if (!active) return; }
            active = playing = false;
            TweenManager.Remove(this);
            if (onKill != null) onKill();
        }

        /// <summary>Jumps to the end, raising OnComplete; a tween looping for ever is left alone.</summary>
        public void Complete()
        {
            if (!active || loops < 0) return;
            backwards = false;
            Goto(FullDuration, true);
            playing = false;
            if (autoKill) Kill();
        }

        /// <summary>Rewinds to the start value and plays again; OnStart is not raised twice.</summary>
        public void Restart(bool includeDelay = true, float changeDelayTo = -1)
        {
            if (!active) return;
            if (changeDelayTo >= 0) delay = changeDelayTo;
            backwards = false;
            Goto(0, false);
            position = includeDelay ? 0 : delay;
            completed = false;
            playing = true;
        }

        /// <summary>Plays from where it is back to its start (after the delay).</summary>
        public void PlayBackwards()
        {
            if (!active) return;
            backwards = true;
            playing = true;
        }

        public bool IsPlaying() => active && playing;

        public float Elapsed(bool includeLoops = true)
        {
            float t = Math.Max(0, position - delay);
            return includeLoops || duration <= 0 ? t : t % duration;
        }

        public UnityEngine.YieldInstruction WaitForCompletion() => new WaitForTween(this);

        sealed class WaitForTween : UnityEngine.YieldInstruction
        {
            readonly Tween tween;
            public WaitForTween(Tween t) { tween = t; }
            protected internal override bool keepWaiting => tween.active && !tween.completed;
        }
    }

    public abstract class Tweener : Tween
    {
        /// <summary>Sets a new end value (and duration if positive); with snapStartValue the tween
        /// starts again from the value it has now.</summary>
        public abstract Tweener ChangeEndValue(object newEndValue, float newDuration = -1, bool snapStartValue = false);
    }

    /// <summary>A tweener of one value of type T, read by a getter and written by a setter.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> evaluate;
        T start, end;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> evaluate, object target = null)
        {
            this.getter = getter; this.setter = setter; this.end = end; this.duration = duration;
            this.evaluate = evaluate; this.target = target;
        }

        internal override void Startup() { start = getter(); }

        internal override void Apply(float localTime, bool fire)
        {
            if (TargetGone) return;
            float f = duration > 0 ? localTime / duration : 1;
            setter(evaluate(start, end, Easing.Evaluate(ease, f)));
        }

        public override Tweener ChangeEndValue(object newEndValue, float newDuration = -1, bool snapStartValue = false)
        {
            end = (T)newEndValue;
            if (newDuration > 0) duration = newDuration;
            if (snapStartValue && started)
            {
                start = getter();
                position = delay;
                completed = false;
            }
            return this;
        }
    }

    /// <summary>Tweens placed on one timeline; the sequence moves each of them to its own time.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        float lastLocal;

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) => Insert(duration, t);

        public Sequence AppendInterval(float interval) { duration += interval; return this; }

        public Sequence Insert(float atPosition, Tween t)
        {
            TweenManager.Remove(t);
            t.parent = this;
            t.playing = false;
            items.Add(new KeyValuePair<float, Tween>(atPosition, t));
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        internal override void Apply(float localTime, bool fire)
        {
            float time = duration > 0 ? Easing.Evaluate(ease, localTime / duration) * duration : localTime;
            bool back = time < lastLocal;
            lastLocal = time;
            for (int n = 0; n < items.Count; n++)
            {
                var item = items[back ? items.Count - 1 - n : n];
                item.Value.Goto(time - item.Key, fire);
                if (!active) return;
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }

        /// <summary>loops -1 repeats for ever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        /// <summary>Fixed-step tweens are stepped with the frame's delta time like the others.</summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween => t;

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }

        /// <summary>Resumes a paused or stopped tween in the direction it was going.</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && !t.completed) t.playing = true;
            return t;
        }
    }
}
