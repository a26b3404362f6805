// Stand-in for the DOTween animation library (DG.Tweening): the tweens the game uses run over the
// frames of the Unity stand-in's loop, end on their exact end value and then call OnComplete.
// Eased with DOTween's default curve shape (out-quad). Written from the project's calls only.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal Object target;
        internal float duration;
        internal float elapsed;
        internal bool started;

        internal abstract void Start();

        internal abstract void Apply(float t);
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly System.Func<T, T, float, T> lerp;
        private readonly T endValue;
        private T startValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, System.Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Start()
        {
            startValue = getter();
        }

        internal override void Apply(float t)
        {
            setter(t >= 1f ? lerp(startValue, endValue, 1f) : lerp(startValue, endValue, 1f - (1f - t) * (1f - t)));
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static TweenRunner runner;

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return Add(new TweenerCore<float>(() => getter().a, a => { var c = getter(); c.a = a; setter(c); }, endValue, duration, Lerp), null);
        }

        internal static Tweener Add(Tweener tween, Object target)
        {
            tween.target = target;
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
                tweens.Clear();
            }
            tweens.Add(tween);
            return tween;
        }

        internal static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
        }

        /// <summary>
        /// Advances every tween by the frame's time. A tween whose target was destroyed is dropped
        /// without its OnComplete.
        /// </summary>
        private class TweenRunner : MonoBehaviour
        {
            void Update()
            {
                foreach (var tween in tweens.ToArray())
                {
                    if (!ReferenceEquals(tween.target, null) && tween.target == null)
                    {
                        tweens.Remove(tween);
                        continue;
                    }
                    if (!tween.started)
                    {
                        tween.started = true;
                        tween.Start();
                    }
                    tween.elapsed += Time.deltaTime;
                    float t = tween.duration <= 0f ? 1f : Mathf.Max(0f, System.Math.Min(1f, tween.elapsed / tween.duration));
                    tween.Apply(t);
                    if (t >= 1f)
                    {
                        tweens.Remove(tween);
                        tween.onComplete?.Invoke();
                    }
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// This stub ignores snapping, so positions always move smoothly; with snapping true,
        /// DOTween rounds each tweened value to a whole number.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(new TweenerCore<Vector3>(() => target.position, v => target.position = v, endValue, duration, DOTween.Lerp), target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<Vector3>(() => target.localScale, v => target.localScale = v, endValue, duration, DOTween.Lerp), target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Fade(target, endValue, duration);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return Fade(target, endValue, duration);
        }

        private static Tweener Fade(Graphic target, float endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<float>(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, DOTween.Lerp), target);
        }
    }
}
