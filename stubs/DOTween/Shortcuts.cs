// Stand-in for DOTween (DG.Tweening): the shortcut extension methods the game calls on engine objects.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener F(Func<float> get, Action<float> set, float end, float duration, object target) =>
            new TweenerCore<float>(() => get(), x => set(x), end, duration, (a, b, t) => a + (b - a) * t, target);

        static Tweener V3(Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, object target) =>
            new TweenerCore<Vector3>(() => get(), x => set(x), end, duration, Vector3.LerpUnclamped, target);

        static Tweener Alpha(Func<Color> get, Action<Color> set, float end, float duration, object target) =>
            F(() => get().a, a => { var c = get(); c.a = a; set(c); }, end, duration, target);

        // Transform
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            V3(() => t.position, v => t.position = v, endValue, duration, t);

        /// <summary>
        /// snapping is ignored by every shortcut here; in DOTween, true makes the tween snap its
        /// values to whole numbers.
        /// </summary>
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            F(() => t.position.x, x => { var p = t.position; p.x = x; t.position = p; }, endValue, duration, t);

        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            F(() => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, endValue, duration, t);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            V3(() => t.localPosition, v => t.localPosition = v, endValue, duration, t);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            V3(() => t.localScale, v => t.localScale = v, endValue, duration, t);

        /// <summary>Turns the shortest way to the given euler angles.</summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new TweenerCore<Quaternion>(() => t.rotation, q => t.rotation = q, Quaternion.Euler(endValue), duration, Quaternion.Slerp, t);

        /// <summary>
        /// mode is ignored, and Slerp takes the shortest turn, which is what RotateMode.Fast does
        /// in DOTween.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new TweenerCore<Quaternion>(() => t.localRotation, q => t.localRotation = q, Quaternion.Euler(endValue), duration, Quaternion.Slerp, t);

        /// <summary>Swings the scale out by punch and back, vibrato half-swings that shrink to nothing;
        /// swings the other way are scaled by elasticity (0..1). Ends at the scale it started from.</summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            int swings = Math.Max(1, vibrato);
            var tw = new TweenerCore<Vector3>(() => t.localScale, v => t.localScale = v, punch, duration, (a, p, x) =>
            {
                float s = (float)Math.Sin(x * swings * Math.PI) * (1 - x);
                return a + p * (s < 0 ? s * elasticity : s);
            }, t);
            tw.ease = Ease.Linear;
            return tw;
        }

        // RectTransform
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
            new TweenerCore<Vector2>(() => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration, (a, b, x) => a + (b - a) * x, t);

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            F(() => t.anchoredPosition.x, x => { var p = t.anchoredPosition; p.x = x; t.anchoredPosition = p; }, endValue, duration, t);

        // Fades and colours
        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) =>
            F(() => g.alpha, a => g.alpha = a, endValue, duration, g);

        /// <summary>Images and texts.</summary>
        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            Alpha(() => g.color, c => g.color = c, endValue, duration, g);

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) =>
            Alpha(() => r.color, c => r.color = c, endValue, duration, r);

        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration) =>
            new TweenerCore<Color>(() => r.color, c => r.color = c, endValue, duration,
                (a, b, x) => new Color(a.r + (b.r - a.r) * x, a.g + (b.g - a.g) * x, a.b + (b.b - a.b) * x, a.a + (b.a - a.a) * x), r);

        /// <summary>Types the text in: after a fraction f of the time the first f of its characters show.</summary>
        public static Tweener DOText(this TMP_Text text, string endValue, float duration, bool richTextEnabled = true,
            ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // richTextEnabled and the scramble arguments are ignored, so rich-text tags are cut
            // through like any other characters; DOTween keeps such tags whole when
            // richTextEnabled is true.
            endValue = endValue ?? "";
            var tw = new TweenerCore<string>(() => text.text, s => text.text = s, endValue, duration,
                (a, b, x) => b.Substring(0, (int)Math.Round(b.Length * x)), text);
            tw.ease = Ease.Linear;
            return tw;
        }

        // Audio
        public static Tweener DOFade(this AudioSource s, float endValue, float duration) =>
            F(() => s.volume, v => s.volume = v, endValue, duration, s);

        /// <summary>Tweens an exposed mixer parameter.</summary>
        public static Tweener DOSetFloat(this AudioMixer mixer, string floatName, float endValue, float duration) =>
            F(() => { mixer.GetFloat(floatName, out float v); return v; }, v => mixer.SetFloat(floatName, v), endValue, duration, mixer);

        // Control by target
        public static int DOKill(this Component target, bool complete = false)
        {
            var found = TweenManager.Find(target);
            foreach (var t in found) t.Kill(complete);
            return found.Count;
        }

        public static int DOComplete(this Component target)
        {
            var found = TweenManager.Find(target);
            foreach (var t in found) t.Complete();
            return found.Count;
        }
    }
}
