// Stand-in for the DOTween tween library (DG.Tweening): DOTween.To/ToAlpha over a getter and a
// setter, the Transform.DOMove shortcut, DOTween.Kill by target, and Tweener with SetEase, From,
// OnComplete, OnUpdate and SetTarget.
// Tweens are stepped once a frame from EngineHost.OnFrame with Time.deltaTime; they start at once,
// take their start value on their first step and are gone when complete.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { OutQuad, InCubic, OutCubic, InQuint }

    public delegate void TweenCallback();

    public static class DOTween
    {
        static readonly List<Tweener> _tweens = new List<Tweener>();

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        /// <summary>Tweens only the alpha of a colour; the other channels stay as the getter gives them.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return new TweenerCore<Color>(getter, setter, new Color(0f, 0f, 0f, endValue), duration, (a, b, t) =>
            {
                Color c = getter();
                c.a = a.a + (b.a - a.a) * t;
                return c;
            });
        }

        internal static void Add(Tweener tween)
        {
            // EngineHost.Reset drops the OnFrame handlers: hook in again.
            EngineHost.OnFrame -= Update;
            EngineHost.OnFrame += Update;
            _tweens.Add(tween);
        }

        internal static void Remove(Tweener tween) { _tweens.Remove(tween); }

        /// <summary>Kills (without completing) every tween whose target is targetOrId; returns how many.</summary>
        public static int Kill(object targetOrId)
        {
            List<Tweener> killed = _tweens.FindAll(t => t._targetOrId != null && t._targetOrId.Equals(targetOrId));
            foreach (Tweener tween in killed) tween.Kill();
            return killed.Count;
        }

        static void Update()
        {
            foreach (Tweener tween in _tweens.ToArray())
                if (_tweens.Contains(tween)) tween.Advance(Time.deltaTime);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = 1f - t; return 1f - u * u * u; }
                case Ease.InQuint: return t * t * t * t * t;
                default: return 1f - (1f - t) * (1f - t);   // OutQuad
            }
        }
    }

    public abstract class Tweener
    {
        internal UnityEngine.Object _target;
        internal object _targetOrId;
        readonly float _duration;
        Ease _ease = Ease.OutQuad;
        TweenCallback _onComplete, _onUpdate;
        float _elapsed;
        bool _started, _killed;

        protected Tweener(float duration)
        {
            _duration = duration;
            DOTween.Add(this);
        }

        public Tweener SetEase(Ease ease) { _ease = ease; return this; }
        public Tweener OnComplete(TweenCallback action) { _onComplete = action; return this; }
        public Tweener OnUpdate(TweenCallback action) { _onUpdate = action; return this; }
        public Tweener SetTarget(object target) { _targetOrId = target; return this; }

        /// <summary>Makes it a FROM tween: the target jumps to the end value now and tweens back to its current value.</summary>
        public Tweener From()
        {
            SwapToFrom();
            _started = true;
            return this;
        }

        protected abstract void CaptureStart();
        protected abstract void SwapToFrom();
        protected abstract void Apply(float eased);

        internal void Advance(float dt)
        {
            if (_killed) return;
            if (!ReferenceEquals(_target, null) && _target == null) { Kill(); return; }
            if (!_started) { _started = true; CaptureStart(); }
            _elapsed += dt;
            bool done = _elapsed >= _duration;
            Apply(DOTween.Evaluate(_ease, done ? 1f : _elapsed / _duration));
            _onUpdate?.Invoke();
            if (!done) return;
            Kill();
            _onComplete?.Invoke();
        }

        internal void Kill()
        {
            _killed = true;
            DOTween.Remove(this);
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // A tween of one value of type T, read and written through the getter and the setter.
    internal class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> _getter;
        readonly DOSetter<T> _setter;
        readonly Func<T, T, float, T> _lerp;
        T _start, _end;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp) : base(duration)
        {
            _getter = getter;
            _setter = setter;
            _end = endValue;
            _lerp = lerp;
        }

        protected override void CaptureStart() { _start = _getter(); }

        protected override void SwapToFrom()
        {
            _start = _end;
            _end = _getter();
            _setter(_lerp(_start, _end, 0f));
        }

        protected override void Apply(float eased) { _setter(_lerp(_start, _end, eased)); }
    }
}

namespace DG.Tweening.Core.Surrogates
{
    // Only imported by the game (UILobby); the namespace must exist.
    internal static class SurrogatesNamespace { }
}
