// Stand-in for DOTween (DG.Tweening): tweens run over frames by a hidden runner, eased, then OnComplete once.
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only four eases exist here; DOTween's Ease has many more, so code using any other name fails
    /// to build against this stub.
    /// </summary>
    public enum Ease { Linear, OutQuad, InQuint, OutElastic }

    public class Tween
    {
        internal Object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal Func<Action<float>> begin;   // reads the start value on the first step, gives the setter for eased time
        internal TweenCallback onComplete;
        Action<float> _apply;

        // Returns true when the tween is over (finished or its target destroyed).
        internal bool Step(float deltaTime)
        {
            if (target == null)
                return true;
            _apply ??= begin();
            elapsed += deltaTime;
            float t = duration > 0 ? Math.Min(1f, elapsed / duration) : 1f;
            _apply(t >= 1f ? 1f : Evaluate(ease, t));
            if (t < 1f)
                return false;
            var complete = onComplete;
            onComplete = null;
            complete?.Invoke();
            return true;
        }

        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutElastic: return t <= 0 ? 0 : MathF.Pow(2, -10 * t) * MathF.Sin((t * 10 - 0.75f) * (2 * MathF.PI / 3)) + 1;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public class Tweener : Tween
    {
    }

    /// <summary>
    /// Only SetEase and OnComplete can be chained here; DOTween's tweens also offer Kill, delays,
    /// loops and many other settings.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float t) => a + (b - a) * t;

        static Tweener To(Object target, float duration, Func<Action<float>> begin)
        {
            var tween = new Tweener { target = target, duration = duration, begin = begin };
            TweenRunner.Add(tween);
            return tween;
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration) => To(target, duration, () =>
        {
            float from = target.localScale.x;
            return t => { var s = target.localScale; s.x = Lerp(from, endValue, t); target.localScale = s; };
        });

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) => To(target, duration, () =>
        {
            float from = target.localScale.y;
            return t => { var s = target.localScale; s.y = Lerp(from, endValue, t); target.localScale = s; };
        });

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) => To(target, duration, () =>
        {
            var from = target.position;
            return t => target.position = from + (endValue - from) * t;
        });

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) => To(target, duration, () =>
        {
            float from = target.position.y;
            return t => { var p = target.position; p.y = Lerp(from, endValue, t); target.position = p; };
        });

        public static Tweener DOFade(this TMP_Text target, float endValue, float duration) => To(target, duration, () =>
        {
            float from = target.alpha;
            return t => target.alpha = Lerp(from, endValue, t);
        });

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) => To(target, duration, () =>
        {
            float from = target.color.a;
            return t => { var c = target.color; c.a = Lerp(from, endValue, t); target.color = c; };
        });

        // Shows the integer between the two values, with thousands separators.
        public static Tweener DOCounter(this Text target, int fromValue, int endValue, float duration) => To(target, duration, () =>
            t => target.text = ((int)Math.Round(Lerp(fromValue, endValue, t))).ToString("N0", CultureInfo.InvariantCulture));
    }

    // Hidden, created on demand, kept across scene loads; steps every live tween by Time.deltaTime.
    internal class TweenRunner : MonoBehaviour
    {
        static TweenRunner _runner;
        readonly List<Tween> _tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (_runner == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                _runner = go.AddComponent<TweenRunner>();
            }
            _runner._tweens.Add(tween);
        }

        void Update()
        {
            foreach (var tween in _tweens.ToArray())
            {
                // This steps by scaled Time.deltaTime, like DOTween's default update, but there is
                // no SetUpdate for unscaled time, so every tween stops while Time.timeScale is 0.
                if (tween.Step(Time.deltaTime))
                    _tweens.Remove(tween);
            }
        }
    }
}
