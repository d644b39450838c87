// Stand-in for the DOTween tween library (DG.Tweening): tweens that move a value linearly over time on
// the engine's frame loop, sequences that play their tweens in order, loops (-1 is forever),
// OnComplete, and Kill. A tween whose target is destroyed is dropped, as DOTween's safe mode does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal TweenCallback onComplete;
        internal int loops = 1, loopsDone;
        internal bool killed, autoKill = true;
        internal Sequence owner;

        /// Advances by dt; true once every loop is done.
        internal abstract bool Advance(float dt);
        internal abstract void Restart();
        internal abstract void Finish();
        internal abstract bool Alive { get; }

        internal bool EndLoop()
        {
            loopsDone++;
            if (loops == -1 || loopsDone < loops) { Restart(); return false; }
            onComplete?.Invoke();
            return true;
        }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) { Finish(); onComplete?.Invoke(); }
            killed = true;
        }
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Func<Vector3> get;
        readonly Action<Vector3> set;
        readonly Vector3 end;
        readonly float duration;
        Vector3 start;
        bool begun;
        float elapsed;

        internal Tweener(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            this.target = target; this.duration = duration; this.get = get; this.set = set; this.end = end;
            DOTween.active.Add(this);
        }

        internal override bool Alive => target;

        internal override bool Advance(float dt)
        {
            if (!begun) { start = get(); begun = true; }
            elapsed += dt;
            // Progress is linear; DOTween eases with OutQuad unless SetEase is called, and this
            // stub offers no SetEase.
            float f = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            set(Vector3.Lerp(start, end, f));
            if (f < 1) return false;
            return EndLoop();
        }

        internal override void Restart() { elapsed = 0; if (begun) set(start); }

        internal override void Finish() { if (target) set(end); }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        int current;

        internal override bool Alive => items.All(t => t.Alive);

        public Sequence Append(Tween t)
        {
            DOTween.active.Remove(t);
            t.owner = this;
            items.Add(t);
            return this;
        }

        internal override bool Advance(float dt)
        {
            while (current < items.Count)
            {
                if (!items[current].Advance(dt)) return false;
                current++;
                // Time past the end of a finished item is dropped rather than carried into the
                // next one, so each later item only starts moving on the following frame; a
                // DOTween sequence runs on one timeline.
                dt = 0;
            }
            return EndLoop();
        }

        internal override void Restart()
        {
            current = 0;
            foreach (var t in items) { t.loopsDone = 0; t.Restart(); }
        }

        internal override void Finish()
        {
            foreach (var t in items.Skip(current)) t.Finish();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        public static Sequence Sequence()
        {
            var s = new Sequence();
            active.Add(s);
            return s;
        }

        internal static void Update(float dt)
        {
            foreach (var t in active.ToList())
            {
                if (t.killed || !t.Alive) { active.Remove(t); continue; }
                if (t.Advance(dt) && t.autoKill) { t.killed = true; active.Remove(t); }
            }
        }

        internal static void KillAll() => active.Clear();
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            new Tweener(t, duration, () => t.localScale, v => t.localScale = v, end);

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration) =>
            new Tweener(t, duration, () => t.localPosition, v => t.localPosition = v, end);

        public static Tweener DOMove(this Transform t, Vector3 end, float duration) =>
            new Tweener(t, duration, () => t.position, v => t.position = v, end);

        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration) =>
            new Tweener(t, duration, () => t.localRotation.eulerAngles, v => t.localRotation = Quaternion.Euler(v), end);

        public static Tweener DOFade(this Graphic g, float end, float duration) =>
            new Tweener(g, duration, () => new Vector3(g.color.a, 0), v => g.color.a = v.x, new Vector3(end, 0));
    }
}
