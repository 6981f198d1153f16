// Stand-in for DOTween (DG.Tweening): tweens that move their value over time and fire their callbacks,
// advanced once a frame by a runner script on a hidden object of the scene, so that a scene reload
// ends the scene's tweens. A tween whose target was destroyed is killed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease
    {
        OutQuad,
        Linear,
        OutBounce
    }

    public enum RotateMode
    {
        FastBeyond360
    }

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class Tween
    {
        internal Object target;
        internal float duration;
        internal Action begin;
        internal Action<float> apply;
        internal bool killed;
        internal int loops = 1;
        float delay;
        float delayLeft;
        float elapsed;
        int done;
        bool begun;
        Ease ease;
        Action onComplete;
        Action onStepComplete;

        internal Tween()
        {
        }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        /// <summary>
        /// -1 loops for ever; each loop starts again from the values the tween began with.
        /// </summary>
        public Tween SetLoops(int loops)
        {
            this.loops = loops;
            return this;
        }

        public Tween SetDelay(float delay)
        {
            this.delay = delayLeft = delay;
            return this;
        }

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        public Tween OnStepComplete(Action action)
        {
            onStepComplete = action;
            return this;
        }

        public void Kill()
        {
            killed = true;
        }

        /// <summary>
        /// Advances by dt seconds: the time left over once the tween has ended, else -1.
        /// </summary>
        internal virtual float Step(float dt)
        {
            if (killed || (target != null && !target))
            {
                killed = true;
                return dt;
            }

            if (delayLeft > 0)
            {
                delayLeft -= dt;
                if (delayLeft > 0)
                {
                    return -1;
                }

                dt = -delayLeft;
            }

            if (!begun)
            {
                begun = true;
                begin?.Invoke();
            }

            elapsed += dt;
            while (elapsed >= duration)
            {
                apply?.Invoke(1);
                onStepComplete?.Invoke();
                if (loops >= 0 && ++done >= loops)
                {
                    killed = true;
                    onComplete?.Invoke();
                    return elapsed - duration;
                }

                elapsed -= duration;
                if (duration <= 0)
                {
                    return -1;
                }
            }

            apply?.Invoke(Evaluate(elapsed / duration));
            return -1;
        }

        internal void Restart()
        {
            delayLeft = delay;
            elapsed = 0;
            done = 0;
            killed = false;
        }

        float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutBounce:
                    if (t < 1 / 2.75f)
                    {
                        return 7.5625f * t * t;
                    }

                    if (t < 2 / 2.75f)
                    {
                        t -= 1.5f / 2.75f;
                        return 7.5625f * t * t + 0.75f;
                    }

                    if (t < 2.5f / 2.75f)
                    {
                        t -= 2.25f / 2.75f;
                        return 7.5625f * t * t + 0.9375f;
                    }

                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                default:
                    return t * (2 - t);
            }
        }
    }

    /// <summary>
    /// Plays its tweens one after the other.
    /// </summary>
    public class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        int index;

        internal Sequence()
        {
        }

        public Sequence Append(Tween tween)
        {
            // A tween given SetLoops(-1) keeps looping here and holds the sequence at that step.
            // DOTween counts infinite loops inside a sequence as one.
            TweenRunner.current.tweens.Remove(tween);
            items.Add(tween);
            return this;
        }

        /// <summary>
        /// This override never calls the sequence's own OnComplete or OnStepComplete callbacks, and
        /// it ignores its SetEase and SetDelay, because all of these live in the base Step it
        /// replaces. DOTween honours them on a Sequence. Only the loops count is used.
        /// </summary>
        internal override float Step(float dt)
        {
            while (!killed)
            {
                if (index == items.Count)
                {
                    index = 0;
                    if (loops >= 0 && --loops == 0)
                    {
                        killed = true;
                        return dt;
                    }

                    foreach (Tween item in items)
                    {
                        item.Restart();
                    }
                }

                dt = items[index].Step(dt);
                if (dt < 0)
                {
                    return -1;
                }

                index++;
            }

            return dt;
        }
    }

    /// <summary>
    /// The hidden script that advances the scene's tweens every frame.
    /// </summary>
    class TweenRunner : MonoBehaviour
    {
        internal static TweenRunner current;
        internal readonly List<Tween> tweens = new List<Tween>();

        void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.Step(Time.deltaTime) >= 0)
                {
                    tweens.Remove(tween);
                }
            }
        }
    }

    public static class DOTween
    {
        internal static T Add<T>(T tween) where T : Tween
        {
            if (!TweenRunner.current)
            {
                // DOTween keeps its manager object across scene loads, so its tweens keep running.
                // This one is an ordinary root object, which LoadLevel destroys; the next Add
                // creates a fresh one.
                TweenRunner.current = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }

            TweenRunner.current.tweens.Add(tween);
            return tween;
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static Tween To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            int start = 0;
            return Add(new Tween
            {
                duration = duration, begin = () => start = getter(),
                apply = t => setter((int) Math.Round(start + (endValue - start) * t))
            });
        }

        internal static void Kill(Object target)
        {
            if (TweenRunner.current)
            {
                foreach (Tween tween in TweenRunner.current.tweens)
                {
                    if (tween.target == target)
                    {
                        tween.killed = true;
                    }
                }
            }
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, Action callback)
        {
            return DOTween.Add(new Tween()).SetDelay(delay).OnComplete(callback);
        }
    }

    public static class ShortcutExtensions
    {
        static Tween Add(Object target, float duration, Action begin, Action<float> apply)
        {
            return DOTween.Add(new Tween {target = target, duration = duration, begin = begin, apply = apply});
        }

        public static Tween DOMove(this Transform transform, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return Add(transform, duration, () => start = transform.position,
                t => transform.position = start + (endValue - start) * t);
        }

        public static Tween DOScale(this Transform transform, float endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return Add(transform, duration, () => start = transform.localScale,
                t => transform.localScale = start + (new Vector3(endValue, endValue, endValue) - start) * t);
        }

        public static Tween DOScaleX(this Transform transform, float endValue, float duration)
        {
            float start = 0;
            return Add(transform, duration, () => start = transform.localScale.x,
                t => transform.localScale.x = start + (endValue - start) * t);
        }

        public static Tween DORotate(this Transform transform, Vector3 endValue, float duration, RotateMode mode)
        {
            Vector3 start = Vector3.zero;
            return Add(transform, duration, () => start = transform.localEulerAngles,
                t => transform.localEulerAngles = start + (endValue - start) * t);
        }

        public static Tween DOFillAmount(this Image image, float endValue, float duration)
        {
            float start = 0;
            return Add(image, duration, () => start = image.fillAmount,
                t => image.fillAmount = start + (endValue - start) * t);
        }

        public static void DOKill(this Component target)
        {
            DOTween.Kill(target);
        }
    }
}
