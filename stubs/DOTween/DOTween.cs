// Stand-in for DOTween (DG.Tweening): the tween calls the game makes. Tweens really run: each
// frame of the engine loop moves their transform by scaled time towards the end value; punches
// and shakes swing about the start and end back on it. Tweens end with the scene.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InCubic, OutCubic }

    public enum RotateMode { Fast, LocalAxisAdd }

    public enum AxisConstraint { None, Y }

    public class Tween
    {
        internal float duration;
        internal float elapsed;
        /// <summary>
        /// Tweens here start linear. DOTween's default ease is OutQuad unless its settings change
        /// it.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal bool started;
        internal Action begin;
        internal Action<float> apply;

        internal float Eased(float t)
        {
            t = Mathf.Clamp01(t);
            switch (ease)
            {
            case Ease.InCubic: return t * t * t;
            case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
            default: return t;
            }
        }

        /// <summary>Sets the tween to the given time from its start; false once it has ended.</summary>
        internal virtual bool Goto(float at)
        {
            if (!started)
            {
                started = true;
                begin?.Invoke();
            }
            elapsed = Math.Min(at, duration);
            apply(duration <= 0f ? 1f : Eased(elapsed / duration));
            return elapsed < duration;
        }
    }

    public class Tweener : Tween { }

    public class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> parts = new List<(float, Tween)>();

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.running.Remove(t);
            parts.Add((atPosition, t));
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }

        public Sequence Play()
        {
            return this;
        }

        internal override bool Goto(float at)
        {
            elapsed = Math.Min(at, duration);
            float time = Eased(duration <= 0f ? 1f : elapsed / duration) * duration;
            foreach ((float start, Tween tween) in parts)
            {
                if (time >= start)
                    tween.Goto(time - start);
            }
            return elapsed < duration;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();

        static DOTween()
        {
            Engine.FrameUpdated += () =>
            {
                foreach (Tween t in running.ToArray())
                {
                    if (!t.Goto(t.elapsed + Time.deltaTime))
                        running.Remove(t);
                }
            };
            Engine.SceneEnded += running.Clear;
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            running.Add(s);
            return s;
        }

        internal static Tweener Start(float duration, Action begin, Action<float> apply)
        {
            Tweener t = new Tweener { duration = duration, begin = begin, apply = apply };
            running.Add(t);
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Start(duration, () => from = target.position, k => target.position = from + (endValue - from) * k);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion from = Quaternion.identity;
            if (mode == RotateMode.LocalAxisAdd)
                return DOTween.Start(duration, () => from = target.rotation, k => target.rotation = from * Quaternion.Euler(endValue * k));
            return DOTween.Start(duration, () => from = target.rotation, k => target.rotation = Quaternion.Slerp(from, Quaternion.Euler(endValue), k));
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion from = Quaternion.identity;
            return DOTween.Start(duration, () => from = target.localRotation, k => target.localRotation = Quaternion.Slerp(from, Quaternion.Euler(endValue), k));
        }

        /// <summary>With AxisConstraint.Y the target turns about the Y axis only.</summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint, Vector3? up)
        {
            Quaternion from = Quaternion.identity, to = Quaternion.identity;
            return DOTween.Start(duration, () =>
            {
                from = target.rotation;
                Vector3 dir = towards - target.position;
                if (axisConstraint == AxisConstraint.Y)
                    dir.y = 0f;
                to = dir == Vector3.zero ? from : Quaternion.LookRotation(dir, up ?? Vector3.up);
            }, k => target.rotation = Quaternion.Slerp(from, to, k));
        }

        /// <summary>
        /// Elasticity and snapping are ignored here. In DOTween, elasticity sets how far the punch
        /// swings back past the start, and snapping rounds values to integers.
        /// </summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Start(duration, () => from = target.localPosition, k => target.localPosition = from + punch * Swing(k, vibrato));
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            Quaternion from = Quaternion.identity;
            return DOTween.Start(duration, () => from = target.localRotation, k => target.localRotation = from * Quaternion.Euler(punch * Swing(k, vibrato)));
        }

        /// <summary>
        /// Vibrato, randomness and snapping are ignored here. Every frame picks a fresh random
        /// offset within a cube whose half-size shrinks linearly from strength to 0, whereas
        /// DOTween spaces its shakes by vibrato.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Start(duration, () => from = target.localPosition, k => target.localPosition = from + Shake(strength, k));
        }

        /// <summary>
        /// Vibrato and randomness are ignored here too, and the random angles are drawn on all
        /// three axes every frame.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength, int vibrato, float randomness)
        {
            Quaternion from = Quaternion.identity;
            return DOTween.Start(duration, () => from = target.localRotation, k => target.localRotation = from * Quaternion.Euler(Shake(strength, k)));
        }

        /// <summary>Swings out and back vibrato + 1 times, dying away to 0 at the end.</summary>
        private static float Swing(float k, int vibrato)
        {
            return (1f - k) * (float)Math.Sin(k * Math.PI * (vibrato + 1));
        }

        private static Vector3 Shake(float strength, float k)
        {
            float s = strength * (1f - k);
            return new Vector3(UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s));
        }
    }
}
