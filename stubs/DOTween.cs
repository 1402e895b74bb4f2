// Small working replacement for the DOTween tweening library (namespace DG.Tweening), which no package
// registry serves: written from what src/ calls. Tweens and sequences advance on the Unity stand-in's
// frame clock.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { OutQuad, InOutQuad, OutCirc, InSine, OutSine, InOutSine, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, OutElastic }

    public enum LoopType { Restart, Yoyo }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                float from = getter();
                return p => setter(from + (endValue - from) * p);
            });
        }

        public static Sequence Sequence() => new Sequence();

        internal static void Add(Tween tween) => running.Add(tween);

        /// <summary>Advances every tween that is not nested in a sequence; a killed or complete one drops out.</summary>
        internal static void Step(float deltaTime)
        {
            foreach (var tween in running.ToArray())
            {
                if (tween.killed || tween.nested || tween.Advance(deltaTime)) running.Remove(tween);
            }
        }

        internal static void KillAll() => running.Clear();
    }

    public abstract class Tween
    {
        const float Epsilon = 1e-4f;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onUpdate, onComplete;
        internal bool killed, nested, started;
        float elapsed;

        protected Tween()
        {
            DOTween.Add(this);
        }

        /// <summary>From the start of its delay to its end; endless while it loops for ever.</summary>
        internal float Span => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        /// <summary>Stops the tween where it is, without completing it.</summary>
        public void Kill() => killed = true;

        /// <summary>True once the tween is complete.</summary>
        internal bool Advance(float deltaTime)
        {
            elapsed += deltaTime;
            return elapsed >= delay - Epsilon && Goto(Math.Max(elapsed - delay, 0));
        }

        /// <summary>For a tween nested in a sequence: its state at time t from the start of its delay.</summary>
        internal void GotoLocal(float t)
        {
            if (t >= delay) Goto(t - delay);
            else if (started) Goto(0);
        }

        /// <summary>Shows the tween at time t after its delay; it takes its start values the first time.</summary>
        bool Goto(float t)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            bool done = loops >= 0 && t >= duration * loops - Epsilon;
            int loop = done ? Math.Max(loops - 1, 0) : duration > 0 ? (int)(t / duration) : 0;
            float position = done ? duration : t - loop * duration;
            Render(loop, loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - position : position);
            onUpdate?.Invoke();
            if (done) onComplete?.Invoke();
            return done;
        }

        protected abstract void Startup();

        protected abstract void Render(int loop, float position);
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> begin;
        Action<float> apply;

        /// <summary>begin reads the start value when the tween starts and returns what sets the value at each
        /// eased fraction from 0 to 1.</summary>
        internal Tweener(float duration, Func<Action<float>> begin)
        {
            this.duration = duration;
            this.begin = begin;
        }

        protected override void Startup() => apply = begin();

        protected override void Render(int loop, float position) => apply(Evaluate(ease, duration > 0 ? position / duration : 1));

        static float Evaluate(Ease ease, float x)
        {
            switch (ease)
            {
                case Ease.InOutQuad: return x < 0.5f ? 2 * x * x : 1 - MathF.Pow(2 - 2 * x, 2) / 2;
                case Ease.OutCirc: return MathF.Sqrt(1 - (x - 1) * (x - 1));
                case Ease.InSine: return 1 - MathF.Cos(x * MathF.PI / 2);
                case Ease.OutSine: return MathF.Sin(x * MathF.PI / 2);
                case Ease.InOutSine: return (1 - MathF.Cos(x * MathF.PI)) / 2;
                case Ease.InCubic: return x * x * x;
                case Ease.OutCubic: return 1 - MathF.Pow(1 - x, 3);
                case Ease.InOutCubic: return x < 0.5f ? 4 * x * x * x : 1 - MathF.Pow(2 - 2 * x, 3) / 2;
                case Ease.InQuart: return x * x * x * x;
                case Ease.OutQuart: return 1 - MathF.Pow(1 - x, 4);
                case Ease.OutElastic: return x <= 0 ? 0 : x >= 1 ? 1 : MathF.Pow(2, -10 * x) * MathF.Sin((10 * x - 0.75f) * 2 * MathF.PI / 3) + 1;
                default: return 1 - (1 - x) * (1 - x);
            }
        }
    }

    /// <summary>
    /// A timeline of tweens and callbacks. Tweens in it run where they were placed, in the order they were
    /// added (the reverse when it runs backwards); a callback runs when the timeline passes it.
    /// </summary>
    public class Sequence : Tween
    {
        readonly List<(float start, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        float lastStart, lastPosition;
        int lastLoop = -1;

        internal Sequence() { }

        public Sequence Append(Tween tween)
        {
            lastStart = duration;
            return Insert(tween);
        }

        public Sequence Join(Tween tween) => Insert(tween);

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add((duration, null, callback));
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        Sequence Insert(Tween tween)
        {
            tween.nested = true;
            items.Add((lastStart, tween, null));
            duration = Math.Max(duration, lastStart + tween.Span);
            return this;
        }

        protected override void Startup() { }

        /// <summary>Plays on from where the last update left it, through every loop that ended since: a Restart
        /// loop rewinds to its start, a Yoyo loop turns back.</summary>
        protected override void Render(int loop, float position)
        {
            for (int l = Math.Max(lastLoop, 0); l < loop; l++)
            {
                Move(l == lastLoop ? lastPosition : LoopStart(l), duration - LoopStart(l), l != lastLoop, true);
                if (loopType == LoopType.Restart) Move(duration, 0, false, false);
            }
            Move(loop == lastLoop ? lastPosition : LoopStart(loop), position, loop != lastLoop, true);
            lastLoop = loop;
            lastPosition = position;
        }

        float LoopStart(int loop) => loopType == LoopType.Yoyo && loop % 2 == 1 ? duration : 0;

        /// <summary>Moves the timeline from a to b; a callback exactly at a runs only when a loop begins there.</summary>
        void Move(float a, float b, bool fromLoopStart, bool fire)
        {
            bool forward = b >= a;
            for (int k = 0; k < items.Count; k++)
            {
                var (start, tween, callback) = items[forward ? k : items.Count - 1 - k];
                float end = start + (tween?.Span ?? 0);
                if (forward ? start > b || end < a : start > a || end < b) continue;
                if (tween != null) tween.GotoLocal(Math.Clamp(b - start, 0, tween.Span));
                else if (fire && (fromLoopStart || start != a)) callback();
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        /// <summary>-1 loops for ever.</summary>
        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
        {
            tween.loops = loops;
            tween.loopType = loopType;
            return tween;
        }

        public static T OnUpdate<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onUpdate = action;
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
        static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                var from = getter();
                return p => setter(from + (endValue - from) * p);
            });
        }

        public static Tweener DOMove(this Transform transform, Vector3 endValue, float duration) =>
            To(() => transform.position, value => transform.position = value, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform transform, float endValue, float duration) =>
            DOTween.To(() => transform.localPosition.x, value => transform.localPosition.x = value, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform transform, float endValue, float duration) =>
            DOTween.To(() => transform.localPosition.y, value => transform.localPosition.y = value, endValue, duration);

        public static Tweener DOScale(this Transform transform, Vector3 endValue, float duration) =>
            To(() => transform.localScale, value => transform.localScale = value, endValue, duration);

        public static Tweener DORotate(this Transform transform, Vector3 endValue, float duration) =>
            To(() => transform.rotation.eulerAngles, value => transform.rotation.eulerAngles = value, endValue, duration);

        /// <summary>Turns away from the start rotation vibrato times a second, each time to the other side with up
        /// to randomness degrees of change in direction, by an amount that falls from strength to nothing.</summary>
        public static Tweener DOShakeRotation(this Transform transform, float duration, float strength, int vibrato, float randomness)
        {
            var random = new System.Random();
            return new Tweener(duration, () =>
            {
                var from = transform.rotation.eulerAngles;
                int count = Math.Max(2, (int)(duration * vibrato));
                var offsets = new Vector3[count + 1];
                float angle = random.Next(360);
                for (int i = 1; i < count; i++)
                {
                    angle += 180 + ((float)random.NextDouble() * 2 - 1) * randomness;
                    float radians = angle * MathF.PI / 180;
                    offsets[i] = new Vector3(MathF.Cos(radians), MathF.Sin(radians), MathF.Cos(radians)) * (strength * (count - i) / count);
                }
                return p =>
                {
                    int i = Math.Min((int)(p * count), count - 1);
                    float f = p * count - i;
                    transform.rotation.eulerAngles = from + offsets[i] + (offsets[i + 1] - offsets[i]) * f;
                };
            });
        }

        public static Tweener DOFade(this Image image, float endValue, float duration) =>
            DOTween.To(() => image.color.a, value => image.color.a = value, endValue, duration);
    }
}
