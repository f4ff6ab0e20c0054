// Stand-in for the HOTween tween library (Holoville.HOTween): the HOTween entry point. Tweens and
// sequences are stepped once a frame from EngineHost.OnFrame with Time.deltaTime; with the
// overwrite manager on, a tween that starts takes its properties from older tweens on the same
// target.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
    public enum EaseType { Linear, EaseInOutCubic, EaseOutBack, EaseOutExpo }
    public enum UpdateType { Update }
    public enum LoopType { Restart, Yoyo }

    public static class HOTween
    {
        public static EaseType defEaseType = EaseType.EaseOutExpo;
        public static UpdateType defUpdateType = UpdateType.Update;

        static readonly List<ABSTweenComponent> _tweens = new List<ABSTweenComponent>();
        static bool _overwriteAllowed, _overwriteEnabled;

        public static void Init(bool permanentInstance, bool renameInstanceToCountTweens, bool allowOverwriteManager)
        {
            _overwriteAllowed = allowOverwriteManager;
        }

        public static void EnableOverwriteManager(bool logWarnings) { _overwriteEnabled = true; }

        internal static bool OverwriteOn { get { return _overwriteAllowed && _overwriteEnabled; } }

        /// <summary>Tweens the named fields or properties of target from their values at the start to the given ones.</summary>
        public static Tweener To(object target, float duration, TweenParms parms) { return new Tweener(target, duration, parms, false); }

        /// <summary>Sets the named fields or properties to the given values now and tweens them back to their current ones.</summary>
        public static Tweener From(object target, float duration, TweenParms parms) { return new Tweener(target, duration, parms, true); }

        internal static void Add(ABSTweenComponent tween)
        {
            // EngineHost.Reset drops the OnFrame handlers: hook in again.
            EngineHost.OnFrame -= Update;
            EngineHost.OnFrame += Update;
            _tweens.Add(tween);
        }

        internal static void Remove(ABSTweenComponent tween) { _tweens.Remove(tween); }

        internal static IEnumerable<ABSTweenComponent> Running { get { return _tweens.ToArray(); } }

        static void Update()
        {
            foreach (ABSTweenComponent tween in _tweens.ToArray())
                if (_tweens.Contains(tween)) tween.Advance(Time.deltaTime);
        }

        internal static float Ease(EaseType ease, float t)
        {
            switch (ease)
            {
                case EaseType.EaseInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - System.MathF.Pow(-2f * t + 2f, 3f) / 2f;
                case EaseType.EaseOutBack: { const float s = 1.70158f; float u = t - 1f; return 1f + (s + 1f) * u * u * u + s * u * u; }
                case EaseType.EaseOutExpo: return t >= 1f ? 1f : 1f - System.MathF.Pow(2f, -10f * t);
                default: return t;
            }
        }
    }
}
