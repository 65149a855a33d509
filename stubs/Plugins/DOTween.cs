/*
 * Stand-in for DOTween (DG.Tweening): tweens of floats, vectors and colours driven each frame by a
 * hidden "[DOTween]" behaviour, with the shortcuts, eases, delays, loops, callbacks and kills the
 * project calls. Values really move over time; nothing is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// The stub defines only these three eases, which Eased handles; DOTween's Ease enum has many
    /// more.
    /// </summary>
    public enum Ease { Linear = 1, InQuad = 5, OutQuad = 6 }
    public enum RotateMode { LocalAxisAdd = 3 }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object Target;
        internal float Duration;
        internal float Delay;
        internal int Loops = 1;
        internal Ease EaseType = Ease.OutQuad;
        internal TweenCallback Completed;
        internal bool Paused;
        internal bool Killed;
        float _elapsed;
        bool _started;

        internal abstract void Begin();
        internal abstract void Apply(float eased);

        float Eased(float t)
        {
            switch (EaseType)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                default: return t * (2f - t);
            }
        }

        /// <summary>Advances by dt; returns true once complete.</summary>
        internal bool Update(float dt)
        {
            if (Paused || Killed) return Killed;
            _elapsed += dt;
            float time = _elapsed - Delay;
            if (time < 0) return false;
            if (!_started)
            {
                _started = true;
                Begin();
            }
            if (Duration <= 0f)
            {
                Complete();
                return true;
            }
            int loop = (int)(time / Duration);
            if (Loops >= 0 && loop >= Loops)
            {
                Complete();
                return true;
            }
            Apply(Eased((time - loop * Duration) / Duration));
            return false;
        }

        internal void Complete()
        {
            if (Killed) return;
            if (!_started)
            {
                _started = true;
                Begin();
            }
            Apply(1f);
            Killed = true;
            Completed?.Invoke();
        }
    }

    public abstract class Tweener : Tween { }

    public static class DOTween
    {
        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            TweenManager.Add(new TweenerCore<float>(null, getter, setter, endValue, duration, Mathf.LerpUnclamped));

        public static int KillAll(bool complete) => TweenManager.Kill(t => true, complete);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.EaseType = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.Loops = loops; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.Delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.Completed = action; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.Target = target; return t; }

        /// <summary>Tweens from the given value to the current one (the end value becomes the start).</summary>
        public static TweenerCore<Vector2> From(this TweenerCore<Vector2> t, Vector2 fromValue, bool setImmediately)
        {
            t.SwapToFrom(fromValue, setImmediately);
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static TweenerCore<T> Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp) =>
            TweenManager.Add(new TweenerCore<T>(target, getter, setter, end, duration, lerp));

        public static TweenerCore<Vector2> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Vector2.LerpUnclamped);

        public static TweenerCore<Vector2> DOAnchorMin(this RectTransform target, Vector2 endValue, float duration) =>
            Make(target, () => target.anchorMin, v => target.anchorMin = v, endValue, duration, Vector2.LerpUnclamped);

        public static TweenerCore<Vector2> DOAnchorMax(this RectTransform target, Vector2 endValue, float duration) =>
            Make(target, () => target.anchorMax, v => target.anchorMax = v, endValue, duration, Vector2.LerpUnclamped);

        public static TweenerCore<Vector2> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
            Make(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, Vector2.LerpUnclamped);

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration) =>
            Make(target, () => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration, (a, b, t) => a + (b - a) * t);

        /// <summary>LocalAxisAdd: turns by endValue (Euler angles) on top of the rotation at the start.</summary>
        public static TweenerCore<Quaternion> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            Quaternion start = target.localRotation;
            return Make(target, () => target.localRotation, q => target.localRotation = q, start, duration,
                (a, b, t) => a * Quaternion.Euler(endValue * t));
        }

        /// <summary>Shakes the scale by punch around its start, fading out, back to the start at the end.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato)
        {
            Vector3 start = target.localScale;
            return Make(target, () => target.localScale, v => target.localScale = v, start, duration,
                (a, b, t) => t >= 1f ? b : b + punch * (Mathf.Sin(t * vibrato * Mathf.PI) * (1f - t)));
        }

        public static TweenerCore<Color> DOColor(this Graphic target, Color endValue, float duration) =>
            Make(target, () => target.color, c => target.color = c, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static TweenerCore<Color> DOFade(this Graphic target, float endValue, float duration) =>
            Make(target, () => target.color, c => target.color = c, new Color(0, 0, 0, endValue), duration,
                (a, b, t) => new Color(a.r, a.g, a.b, a.a + (b.a - a.a) * t));

        public static int DOKill(this Component target, bool complete = false) => TweenManager.Kill(t => t.Target == (object)target, complete);
        public static int DOPause(this Component target) => TweenManager.Each(target, t => t.Paused = true);
        public static int DOPlay(this Component target) => TweenManager.Each(target, t => t.Paused = false);
    }

    /// <summary>Runs the tweens: a hidden behaviour updated every frame, kept across scenes.</summary>
    internal sealed class TweenManager : MonoBehaviour
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static TweenManager _instance;

        internal static T Add<T>(T tween) where T : Tween
        {
            if (_instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TweenManager>();
            }
            _tweens.Add(tween);
            return tween;
        }

        internal static int Kill(Func<Tween, bool> match, bool complete)
        {
            List<Tween> killed = _tweens.Where(t => !t.Killed && match(t)).ToList();
            foreach (Tween t in killed)
            {
                if (complete) t.Complete();
                t.Killed = true;
            }
            _tweens.RemoveAll(t => t.Killed);
            return killed.Count;
        }

        internal static int Each(object target, Action<Tween> action)
        {
            List<Tween> found = _tweens.Where(t => !t.Killed && t.Target == target).ToList();
            found.ForEach(action);
            return found.Count;
        }

        void Update()
        {
            foreach (Tween t in _tweens.ToList())
            {
                bool targetGone = t.Target is UnityEngine.Object && (UnityEngine.Object)t.Target == null;
                if (targetGone || t.Update(Time.deltaTime)) t.Killed = true;
            }
            _tweens.RemoveAll(t => t.Killed);
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> _getter;
        readonly DOSetter<T> _setter;
        readonly Func<T, T, float, T> _lerp;
        T _start;
        T _end;
        bool _hasFrom;

        internal TweenerCore(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            Target = target;
            _getter = getter;
            _setter = setter;
            _end = end;
            Duration = duration;
            _lerp = lerp;
        }

        internal void SwapToFrom(T from, bool setImmediately)
        {
            _hasFrom = true;
            _start = from;
            if (setImmediately) _setter(from);
        }

        internal override void Begin()
        {
            if (!_hasFrom) _start = _getter();
        }

        internal override void Apply(float eased) => _setter(_lerp(_start, _end, eased));
    }
}
