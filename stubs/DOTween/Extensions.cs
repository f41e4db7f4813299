// Stands in for DOTween (Demigiant's tween engine): the fluent settings, the control calls and the
// DO* shortcuts on transforms and UI, written from the game's calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        /// <summary>The end value becomes an offset from the start value.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.isRelative = isRelative;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>False once the tween has been killed or has completed and auto-killed.</summary>
        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        /// <summary>complete = true jumps to the end and fires OnComplete first. Nested tweens are left
        /// to their sequence.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            t?.Kill(complete);
        }
    }

    public static class ShortcutExtensions
    {
        private static Tweener Float(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            return new ValueTweener<float>(target, get, set, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        private static Tweener Vector(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            return new ValueTweener<Vector3>(target, get, set, end, duration, Vector3.LerpUnclamped, (a, b) => a + b);
        }

        /// <summary>Each angle takes the shortest way (RotateMode.Fast).</summary>
        private static Tweener Angles(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            Func<Vector3, Vector3, Vector3> shortest = (from, to) => from + new Vector3(
                Mathf.DeltaAngle(from.x, to.x), Mathf.DeltaAngle(from.y, to.y), Mathf.DeltaAngle(from.z, to.z));
            return new ValueTweener<Vector3>(target, get, set, end, duration, Vector3.LerpUnclamped, (a, b) => a + b, shortest);
        }

        // ----- Transform -----

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            // DOTween's DOMove also takes an optional snapping flag. This stub has no such
            // parameter and never rounds the position.
            return Vector(t, () => t.position, v => t.position = v, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return Float(t, () => t.localPosition.y, y => { Vector3 p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // The mode argument is ignored, and every angle takes the shortest way. DOTween also
            // has other rotate modes, such as FastBeyond360, which this RotateMode enum does not
            // define.
            return Angles(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return Vector(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // ----- RectTransform -----

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration)
        {
            return new ValueTweener<Vector2>(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration,
                Vector2.LerpUnclamped, (a, b) => a + b);
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration)
        {
            return Float(t, () => t.anchoredPosition.x, x => { Vector2 p = t.anchoredPosition; p.x = x; t.anchoredPosition = p; }, endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration)
        {
            return Float(t, () => t.anchoredPosition.y, y => { Vector2 p = t.anchoredPosition; p.y = y; t.anchoredPosition = p; }, endValue, duration);
        }

        // ----- UI (Image, Text and TextMeshPro texts are Graphics) -----

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return Float(g, () => g.color.a, a => { Color c = g.color; c.a = a; g.color = c; }, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image image, float endValue, float duration)
        {
            return Float(image, () => image.fillAmount, f => image.fillAmount = f, Mathf.Clamp01(endValue), duration);
        }
    }
}
