// Working replacement of the DG.Tweening tween library: the tweens, sequences, eases and Transform
// shortcuts that the scripts use, advanced by Engine.Frame. Start values are read when a tween
// starts (after its delay); a tween whose target is destroyed is killed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only these six eases exist in this stub, while DOTween offers many more.
    /// </summary>
    public enum Ease { Linear, OutQuad, OutCirc, OutBack, OutSine, InOutSine }
    public enum LoopType { Restart }
    public enum PathType { Linear }
    public enum PathMode { Sidescroller2D }

    public abstract class Tween
    {
        internal float delay, elapsed;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Transform target;
        internal bool killed, started;

        internal abstract float Duration { get; }
        internal virtual void Startup() { }
        /// <summary>Sets the tweened value for a time inside one loop.</summary>
        internal abstract void Goto(float time, bool restarted);

        internal void Step(float deltaTime)
        {
            if (killed) return;
            if (target is object && !target) { killed = true; return; }
            if (delay > 0)
            {
                delay -= deltaTime;
                if (delay > 0) return;
                deltaTime = -delay;
            }
            if (!started) { started = true; Startup(); }
            float before = elapsed;
            elapsed += deltaTime;
            float d = Duration;
            if (d <= 0 || (loops > 0 && elapsed >= d * loops))
            {
                Goto(d, false);
                killed = true;
                onComplete?.Invoke();
                return;
            }
            int lapBefore = (int)(before / d), lap = (int)(elapsed / d);
            if (lap > lapBefore) Goto(d, false);
            Goto(elapsed - lap * d, lap > lapBefore);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.OutBack:
                    const float c1 = 1.70158f;
                    return 1 + (c1 + 1) * (float)Math.Pow(t - 1, 3) + c1 * (t - 1) * (t - 1);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    /// <summary>A tween from a value read at start to an end value.</summary>
    public class Tweener : Tween
    {
        private readonly float _duration;
        private readonly Action _startup;
        private readonly Action<float> _apply;

        internal Tweener(float duration, Action startup, Action<float> apply)
        {
            _duration = duration;
            _startup = startup;
            _apply = apply;
        }

        internal override float Duration => _duration;
        internal override void Startup() => _startup?.Invoke();
        internal override void Goto(float time, bool restarted)
            => _apply(Evaluate(ease, _duration <= 0 ? 1 : Mathf.Clamp01(time / _duration)));
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween, TweenCallback callback)> _items = new List<(float, Tween, TweenCallback)>();
        private float _duration;
        private float _position;

        internal override float Duration => _duration;

        /// <summary>
        /// This stub appends at any time, even after the sequence has begun playing; DOTween
        /// ignores an Append once a sequence has started.
        /// </summary>
        public Sequence Append(Tween t)
        {
            DOTween.active.Remove(t);
            _items.Add((_duration, t, null));
            _duration += t.Duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            _duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            _items.Add((_duration, null, callback));
            return this;
        }

        /// <summary>
        /// The sequence's own ease is never applied here. Each nested tween plays a single loop and
        /// never fires its onComplete. DOTween eases a whole sequence and keeps nested loops and
        /// callbacks.
        /// </summary>
        internal override void Goto(float time, bool restarted)
        {
            if (restarted) _position = -1;
            foreach (var (at, tween, callback) in _items)
            {
                if (killed) return;
                if (tween != null && time >= at && (_position < at + tween.Duration || restarted))
                {
                    if (tween.target is object && !tween.target) continue;
                    if (!tween.started) { tween.started = true; tween.Startup(); }
                    tween.Goto(Math.Min(time - at, tween.Duration), false);
                }
                else if (callback != null && time >= at && _position < at)
                    callback();
            }
            _position = time;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(FloatTweener(getter, setter, endValue, duration));
        }

        internal static Tweener FloatTweener(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0;
            return new Tweener(duration, () => start = getter(), t => setter(Mathf.LerpUnclamped(start, endValue, t)));
        }

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T tween) where T : Tween
        {
            active.Add(tween);
            return tween;
        }

        /// <summary>Advances every running tween; tweens created meanwhile start on the next step.</summary>
        internal static void Step(float deltaTime)
        {
            foreach (Tween t in active.ToArray()) t.Step(deltaTime);
            active.RemoveAll(t => t.killed);
        }

        /// <summary>
        /// Only tweens whose Transform target is this exact object are matched, while DOTween.Kill
        /// also matches tweens by their id.
        /// </summary>
        public static int Kill(object target, bool complete = false)
        {
            Tween[] found = active.Where(t => !t.killed && ReferenceEquals(t.target, target)).ToArray();
            foreach (Tween t in found) t.Kill(complete);
            return found.Length;
        }

        internal static void KillAll() => active.Clear();
    }

    public static class TweenExtensions
    {
        /// <summary>Does nothing on a null or killed tween.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete)
            {
                if (!t.started) { t.started = true; t.Startup(); }
                t.Goto(t.Duration, false);
                t.onComplete?.Invoke();
            }
            t.killed = true;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        private static Tweener On(Transform target, Tweener tween)
        {
            tween.target = target;
            return DOTween.Add(tween);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
            => On(target, DOTween.FloatTweener(() => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration));

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return On(target, new Tweener(duration, () => start = target.position, t => target.position = start + (endValue - start) * t));
        }

        /// <summary>Moves along straight lines from the current position through the points, at an even speed.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Sidescroller2D)
        {
            Vector3[] points = null;
            return On(target, new Tweener(duration, () => points = new[] { target.position }.Concat(path).ToArray(), t =>
            {
                float total = 0;
                for (int i = 1; i < points.Length; i++) total += Vector3.Distance(points[i - 1], points[i]);
                float left = total * t;
                for (int i = 1; i < points.Length; i++)
                {
                    float segment = Vector3.Distance(points[i - 1], points[i]);
                    if (left <= segment || i == points.Length - 1)
                    {
                        target.position = Vector3.Lerp(points[i - 1], points[i], segment > 0 ? Mathf.Clamp01(left / segment) : 1);
                        return;
                    }
                    left -= segment;
                }
            }));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 start = Vector3.one;
            return On(target, new Tweener(duration, () => start = target.localScale, t => target.localScale = start + (Vector3.one * endValue - start) * t));
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => On(target, DOTween.FloatTweener(() => target.localScale.y, y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z), endValue, duration));

        /// <summary>Turns to the angles by the shortest way on each axis.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero, change = Vector3.zero;
            return On(target, new Tweener(duration, () =>
            {
                start = target.eulerAngles;
                change = new Vector3(Shortest(start.x, endValue.x), Shortest(start.y, endValue.y), Shortest(start.z, endValue.z));
            }, t => target.eulerAngles = start + change * t));
        }

        private static float Shortest(float from, float to) => Mathf.Repeat(to - from + 180, 360) - 180;

        public static int DOKill(this Transform target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
