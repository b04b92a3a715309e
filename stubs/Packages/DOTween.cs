// Stand-in for the tween library (DG.Tweening): the shortcuts the scripts call (DOLocalJump on a
// Transform, DOColor on a UI Text, DOKill), and the settings chained on them (SetLoops, SetUpdate).
// Tweens really run: each is advanced every frame by a hidden runner component added to its target's
// GameObject (so it pauses while that object is inactive), in scaled time, or in unscaled time after
// SetUpdate(..., true). Late tweens are advanced in the same engine tick, just before LateUpdate.
// Start values are taken when the tween is created; loops restart from them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum UpdateType
    {
        Normal,
        Late
    }

    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;             // -1 loops forever
        internal int completedLoops;
        internal float elapsed;             // time into the current loop
        internal UpdateType updateType = UpdateType.Normal;
        internal bool isIndependentUpdate;
        internal bool isComplete;
        internal UnityEngine.Object target;
        internal TweenRunner runner;
        internal Action<float> apply;       // sets the target to the value at fraction 0..1 of a loop

        internal void Advance(float deltaTime)
        {
            if (isComplete)
            {
                return;
            }
            if (duration <= 0f)
            {
                apply(1f);
                isComplete = loops >= 0;
                return;
            }
            elapsed += deltaTime;
            while (elapsed >= duration)
            {
                if (loops >= 0 && completedLoops + 1 >= loops)
                {
                    completedLoops++;
                    apply(1f);
                    isComplete = true;
                    return;
                }
                completedLoops++;
                elapsed -= duration;
            }
            apply(elapsed / duration);
        }
    }

    public sealed class Tweener : Tween
    {
    }

    public sealed class Sequence : Tween
    {
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            t.updateType = updateType;
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Moves the local position to endValue in numJumps jumps of height jumpPower.</summary>
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 start = target.localPosition;
            int jumps = numJumps < 1 ? 1 : numJumps;
            Sequence tween = new Sequence();
            tween.apply = t =>
            {
                Vector3 p = Vector3.Lerp(start, endValue, t);
                // One arc per jump: 0 at the ends, jumpPower at the middle.
                float s = t * jumps;
                s -= Mathf.Floor(s);
                if (t >= 1f)
                {
                    s = 0f;
                }
                p.y += jumpPower * 4f * s * (1f - s);
                if (snapping)
                {
                    p = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
                }
                target.localPosition = p;
            };
            return TweenRunner.Start(tween, target, target.gameObject, duration);
        }

        /// <summary>Fades the text colour to endValue.</summary>
        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            Color start = target.color;
            Tweener tween = new Tweener();
            tween.apply = t => target.color = Color.Lerp(start, endValue, t);
            return TweenRunner.Start(tween, target, target.gameObject, duration);
        }

        /// <summary>Stops every tween of the target where it stands.</summary>
        public static void DOKill(this Component target)
        {
            TweenRunner.Kill(target);
        }
    }

    /// <summary>Hidden component that advances the tweens of its GameObject each frame.</summary>
    internal sealed class TweenRunner : Behaviour
    {
        // All live tweens; each runner advances only its own (a copied runner owns none).
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static T Start<T>(T tween, UnityEngine.Object target, GameObject host, float duration) where T : Tween
        {
            TweenRunner runner = host.GetComponent<TweenRunner>();
            if (runner == null)
            {
                runner = host.AddComponent<TweenRunner>();
            }
            tween.target = target;
            tween.runner = runner;
            tween.duration = duration;
            tweens.Add(tween);
            return tween;
        }

        internal static void Kill(UnityEngine.Object target)
        {
            tweens.RemoveAll(t => t.target == target);
        }

        internal override void EngineTick(float deltaTime)
        {
            // Copy first: an apply may start or end other tweens.
            Tween[] current = tweens.ToArray();
            foreach (Tween tween in current)
            {
                if (tween.runner != this || tween.isComplete || !UnityEngine.Object.IsAlive(tween.target))
                {
                    continue;
                }
                tween.Advance(tween.isIndependentUpdate ? Time.unscaledDeltaTime : deltaTime);
            }
            tweens.RemoveAll(t => t.isComplete || !UnityEngine.Object.IsAlive(t.target) || !UnityEngine.Object.IsAlive(t.runner));
        }

        internal static void ResetState()
        {
            tweens.Clear();
        }
    }
}
