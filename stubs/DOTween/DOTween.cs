// DOTween stand-in (DG.Tweening): position tweens driven every frame by a hidden "[DOTween]"
// object, as the library does; they move over their duration (OutQuad, DOTween's default ease)
// and land exactly on the end value. A sequence runs its joined tweens and then OnComplete.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal float duration, elapsed;
        internal TweenCallback onComplete;
        internal bool started, complete;

        /// <summary>Advances by dt; true once complete.</summary>
        internal virtual bool Advance(float dt)
        {
            elapsed += dt;
            if (elapsed >= duration) Finish();
            return complete;
        }

        protected void Finish()
        {
            complete = true;
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        internal Transform target;
        internal bool local;
        internal Vector3 from, to;

        internal override bool Advance(float dt)
        {
            if (target == null) return true;
            if (!started) from = local ? target.localPosition : target.position;
            started = true;
            float t = duration <= 0 ? 1 : System.Math.Min(1, (elapsed + dt) / duration);
            var p = t >= 1 ? to : from + (to - from) * (1 - (1 - t) * (1 - t));
            if (local) target.localPosition = p;
            else target.position = p;
            return base.Advance(dt);
        }
    }

    public class Sequence : Tween
    {
        internal readonly List<Tween> joined = new List<Tween>();

        public Sequence Join(Tween t)
        {
            DOTween.active.Remove(t);
            joined.Add(t);
            duration = System.Math.Max(duration, t.duration);
            return this;
        }

        internal override bool Advance(float dt)
        {
            joined.RemoveAll(t => t.Advance(dt));
            if (joined.Count == 0) Finish();
            return complete;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        static GameObject runner;

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T t) where T : Tween
        {
            // This runner is a plain scene object; DOTween's own "[DOTween]" object is marked
            // DontDestroyOnLoad.
            if (runner == null) runner = new GameObject("[DOTween]", typeof(DOTweenComponent));
            active.Add(t);
            return t;
        }
    }

    class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            foreach (var t in DOTween.active.ToArray())
            {
                if (t.Advance(Time.deltaTime)) DOTween.active.Remove(t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Add(new Tweener { target = target, to = endValue, duration = duration });

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Add(new Tweener { target = target, to = endValue, duration = duration, local = true });
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
