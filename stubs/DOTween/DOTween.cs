// Stand-in for DOTween (DG.Tweening): tweens run on the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only six eases exist here, and any ease that Evaluate has no case for moves linearly;
    /// DOTween itself has many more, such as InOutSine or OutBack.
    /// </summary>
    public enum Ease { Linear, InSine, InQuad, OutQuad, InCubic, OutQuart }
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// UpdateType here lacks DOTween's Late and Manual, and RotateMode lacks its FastBeyond360 and
    /// axis-add modes.
    /// </summary>
    public enum UpdateType { Normal, Fixed }
    public enum RotateMode { Fast }
    public enum ScrambleMode { None }

    internal static class Easing
    {
        public static float Evaluate(Ease ease, float t)
        {
            t = t < 0 ? 0 : t > 1 ? 1 : t;
            float u = 1 - t;
            switch (ease)
            {
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1 - u * u;
                case Ease.InCubic: return t * t * t;
                case Ease.OutQuart: return 1 - u * u * u * u;
                default: return t;
            }
        }
    }

    /// <summary>Every tween not nested in a sequence; stepped once a frame.</summary>
    internal static class TweenManager
    {
        internal static readonly List<Tween> Active = new List<Tween>();

        static TweenManager() { EngineLoop.OnUpdate += Update; }

        internal static void Add(Tween t) => Active.Add(t);
        internal static void Remove(Tween t) => Active.Remove(t);

        /// <summary>A tween whose callback throws is reported like the engine's own errors and killed.</summary>
        static void Update()
        {
            foreach (var t in Active.ToArray())
            {
                if (!t.active) continue;
                try { t.Step(Time.deltaTime); }
                catch (Exception e) { EngineLoop.Exceptions.Add(e); Debug.LogException(e); t.Kill(); }
            }
        }

        internal static List<Tween> Find(object targetOrId)
        {
            var found = new List<Tween>();
            foreach (var t in Active)
                if (t.active && (ReferenceEquals(t.target, targetOrId) || (t.id != null && t.id.Equals(targetOrId))))
                    found.Add(t);
            return found;
        }
    }

    public static class DOTween
    {
        /// <summary>
        /// Init ignores all its arguments and returns nothing; in DOTween it applies the recycling,
        /// safe-mode and log settings and returns an object for further setup.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, object logBehaviour = null) { }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            new TweenerCore<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * (double)t));

        /// <summary>A tween of a value held by nobody: the setter gets startValue..endValue.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float v = startValue;
            return To(() => v, x => { v = x; setter(x); }, endValue, duration);
        }

        /// <summary>Shakes a vector around its start: random offsets, changing direction vibrato times a
        /// second, each turned by up to randomness degrees from the way back, shrinking to nothing.</summary>
        public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration,
            float strength, int vibrato, float randomness, bool ignoreZAxis)
        {
            int n = Math.Max(1, (int)Math.Round(vibrato * duration));
            var points = new Vector3[n + 1];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 1; i < n; i++)
            {
                angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
                float rad = angle * Mathf.Deg2Rad, size = strength * (1f - (float)i / n);
                float z = ignoreZAxis ? 0f : UnityEngine.Random.Range(-1f, 1f);
                points[i] = new Vector3((float)Math.Cos(rad), (float)Math.Sin(rad), z) * size;
            }
            var tw = new TweenerCore<Vector3>(getter, setter, Vector3.zero, duration, (a, b, t) =>
            {
                float p = t * n;
                int k = Math.Min((int)p, n - 1);
                return a + Vector3.LerpUnclamped(points[k], points[k + 1], p - k);
            });
            tw.ease = Ease.Linear;
            return tw;
        }

        public static Sequence Sequence() => new Sequence();

        public static void Kill(object targetOrId, bool complete = false)
        {
            foreach (var t in TweenManager.Find(targetOrId)) t.Kill(complete);
        }

        public static void Restart(object targetOrId, bool includeDelay = true, float changeDelayTo = -1)
        {
            foreach (var t in TweenManager.Find(targetOrId)) t.Restart(includeDelay, changeDelayTo);
        }

        public static void Play(object targetOrId)
        {
            foreach (var t in TweenManager.Find(targetOrId)) t.Play();
        }

        public static List<Tween> TweensById(object id, bool playingOnly = false)
        {
            var found = new List<Tween>();
            foreach (var t in TweenManager.Active)
                if (t.active && t.id != null && t.id.Equals(id) && (!playingOnly || t.playing)) found.Add(t);
            return found;
        }

        /// <summary>Jumps every running tween to its end (infinite loops stay as they are).</summary>
        public static void CompleteAll()
        {
            foreach (var t in TweenManager.Active.ToArray()) t.Complete();
        }
    }
}
