// A small working replacement for DOTween (DG.Tweening): tweens, their settings, and the DOTween statics.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    // OutQuad is the ease of every tween the scripts give no SetEase.
    public enum Ease { Linear, OutQuad, InOutCubic, OutExpo, OutCirc }

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>
    /// DOTween's RotateMode also has FastBeyond360, WorldAxisAdd and LocalAxisAdd; only Fast exists
    /// here.
    /// </summary>
    public enum RotateMode { Fast }

    /// <summary>
    /// Here the settings are members of one concrete Tween class that return Tween, while DOTween
    /// gives them as extension methods returning the tween's own type.
    /// </summary>
    public class Tween
    {
        readonly object target;
        readonly float duration;
        readonly Func<Action<float>> begin; // reads the start value; the setter it returns takes k (0 = start value, 1 = end value)
        Action<float> apply;
        object id;
        float delay;
        Ease ease = Ease.OutQuad;
        int loops = 1;
        LoopType loopType;
        bool independentUpdate;
        Action onComplete;
        bool started;
        int loop;
        float position;
        internal bool paused, killed;

        internal Tween(object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            DOTween.Add(this);
        }

        public Tween SetDelay(float delay) { this.delay = delay; return this; }
        public Tween SetEase(Ease ease) { this.ease = ease; return this; }
        public Tween SetLoops(int loops, LoopType loopType) { this.loops = loops; this.loopType = loopType; return this; }
        public Tween SetId(object id) { this.id = id; return this; }
        public Tween SetUpdate(bool isIndependentUpdate) { independentUpdate = isIndependentUpdate; return this; }
        public Tween OnComplete(Action action) { onComplete = action; return this; }

        internal bool Is(object targetOrId) => target == targetOrId || (id != null && id.Equals(targetOrId));

        internal void Update()
        {
            if (killed || paused) return;
            if (target is UnityEngine.Object o && o == null) { killed = true; return; }
            float dt = independentUpdate ? Time.unscaledDeltaTime : DOTween.useSmoothDeltaTime ? Time.smoothDeltaTime : Time.deltaTime;
            if (!started)
            {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                Start();
            }
            position += dt;
            while (position >= duration)
            {
                if (duration <= 0 || (loops != -1 && loop + 1 >= loops)) { Complete(); return; }
                position -= duration;
                loop++;
            }
            apply(Progress(loop, position / duration));
        }

        internal void Complete()
        {
            if (!started) Start();
            apply(Progress(loops == -1 ? loop : loops - 1, 1));
            killed = true;
            onComplete?.Invoke();
        }

        void Start()
        {
            started = true;
            apply = begin();
        }

        float Progress(int loop, float t)
        {
            float e = Eased(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - t : t);
            return loopType == LoopType.Incremental ? loop + e : e;
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(2 - 2 * t, 3) / 2;
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                default: return t * (2 - t);
            }
        }
    }

    public static class DOTween
    {
        public static bool useSmoothDeltaTime;

        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        // The tweens of the running engine: once the runner is destroyed (engine reset), the old ones are gone.
        static List<Tween> Tweens
        {
            get
            {
                if (runner == null) tweens.Clear();
                return tweens;
            }
        }

        internal static void Add(Tween tween)
        {
            if (runner == null)
            {
                tweens.Clear();
                runner = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(runner.gameObject);
            }
            tweens.Add(tween);
        }

        internal static void UpdateAll()
        {
            foreach (Tween tween in tweens.ToArray()) tween.Update();
            tweens.RemoveAll(t => t.killed);
        }

        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            new Tween(null, duration, () => { float from = getter(); return k => setter(from + (endValue - from) * k); });

        /// <summary>
        /// Returns nothing here, while DOTween.Kill returns how many tweens it killed.
        /// </summary>
        public static void Kill(object targetOrId, bool complete = false)
        {
            foreach (Tween tween in Tweens.ToArray())
            {
                if (tween.killed || !tween.Is(targetOrId)) continue;
                if (complete) tween.Complete();
                else tween.killed = true;
            }
            tweens.RemoveAll(t => t.killed);
        }

        /// <summary>
        /// Takes no complete argument and returns nothing here, while DOTween's KillAll accepts one
        /// and returns the count killed.
        /// </summary>
        public static void KillAll()
        {
            foreach (Tween tween in Tweens) tween.killed = true;
            tweens.Clear();
        }

        public static bool IsTweening(object targetOrId) => Tweens.Exists(t => !t.killed && t.Is(targetOrId));

        /// <summary>
        /// Returns nothing here, while DOTween.Pause returns how many tweens it paused.
        /// </summary>
        public static void Pause(object targetOrId) => SetPaused(targetOrId, true);

        internal static void SetPaused(object targetOrId, bool paused)
        {
            foreach (Tween tween in Tweens) if (tween.Is(targetOrId)) tween.paused = paused;
        }
    }
}

namespace DG.Tweening.Core
{
    // The hidden behaviour on "[DOTween]" that advances every tween each frame.
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.UpdateAll();
    }
}

namespace DG.Tweening.Core.Enums
{
    // Nothing from here is used; the type only lets Level7Controller's `using DG.Tweening.Core.Enums;` resolve.
    public static class NamespaceMarker { }
}

namespace DG.Tweening.Plugins.Options
{
    // Nothing from here is used; the type only lets Level7Controller's `using DG.Tweening.Plugins.Options;` resolve.
    public static class NamespaceMarker { }
}
