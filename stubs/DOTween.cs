// Stand-in for DOTween (DG.Tweening): each tween moves its value over its duration on the engine's frames,
// with the eases that the project names, then calls OnUpdate and OnComplete; sequences, ids and Kill.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens here move only when DOTween.Step runs, each step setting the eased value and firing
    /// OnComplete once at the end.
    /// </summary>
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Linear, InQuad, OutQuad, InBack, OutBack }

    public class Tween
    {
        internal object id, target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal Action start;
        internal Action<float> apply;
        internal TweenCallback onComplete, onUpdate;
        internal bool started, completed;

        internal virtual void Goto(float time)
        {
            if (!started)
            {
                started = true;
                start?.Invoke();
            }
            elapsed = Math.Min(time, duration);
            apply?.Invoke(Evaluate(duration > 0f ? elapsed / duration : 1f));
            onUpdate?.Invoke();
            if (elapsed >= duration && !completed)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }

        private float Evaluate(float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                default: return -t * (t - 2f);
            }
        }
    }

    public class Tweener : Tween
    {
    }

    public class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.active.Remove(t);
            items.Add(new KeyValuePair<float, Tween>(atPosition, t));
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }

        internal override void Goto(float time)
        {
            foreach (KeyValuePair<float, Tween> item in items.Where(i => time >= i.Key))
            {
                item.Value.Goto(time - item.Key);
            }
            base.Goto(time);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t));
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence { ease = Ease.Linear };
            active.Add(sequence);
            return sequence;
        }

        /// <summary>
        /// The complete flag is ignored here, so tweens are removed without their OnComplete,
        /// whereas DOTween with complete true first sends them to their end and fires it.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            return active.RemoveAll(t => Equals(t.id, targetOrId) || t.target == targetOrId);
        }

        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T from = default(T);
            Tweener tweener = new Tweener { target = target, duration = duration };
            tweener.start = () => from = getter();
            tweener.apply = t => setter(lerp(from, endValue, t));
            active.Add(tweener);
            return tweener;
        }

        internal static void Step(float deltaTime)
        {
            foreach (Tween tween in active.ToList())
            {
                if (active.Contains(tween))
                {
                    tween.Goto(tween.elapsed + deltaTime);
                }
                if (tween.completed)
                {
                    active.Remove(tween);
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        private static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }

        /// <summary>
        /// snapping is ignored in this stub, whereas DOTween with snapping true rounds the tweened
        /// values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, () => target.position, v => target.position = v, endValue, duration, Lerp);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration, Lerp);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.localScale.x, x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z), endValue, duration, Lerp);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make<Vector3>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Lerp);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration, Lerp);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, Lerp);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Make(target, () => target.color, c => target.color = c, endValue, duration,
                (a, b, t) => new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t)));
        }
    }
}
