// Stand-in for the HOTween tween library (Holoville.HOTween): ABSTweenComponent, Tweener (tweens
// named public fields or properties of a target by reflection: float, Vector3, Color, Quaternion)
// and Sequence (plays appended tweens one after another).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    public abstract class ABSTweenComponent
    {
        internal bool _destroyed, _complete;

        /// <summary>Killed or finished: it will not play again.</summary>
        public bool destroyed { get { return _destroyed; } }
        public bool isComplete { get { return _complete; } }

        public virtual void Kill()
        {
            _destroyed = true;
            HOTween.Remove(this);
        }

        /// <summary>Moves dt seconds on; the time left over once it has finished (then &gt;= 0), else -1.</summary>
        internal abstract float Advance(float dt);

        protected void Finish(Core.TweenDelegate.TweenCallback onComplete)
        {
            _complete = true;
            Kill();
            onComplete?.Invoke();
        }
    }

    public class Tweener : ABSTweenComponent
    {
        // One tweened member: how to read and write it, and its start and end values.
        internal class PropTween
        {
            internal string _name;
            internal Func<object> _get;
            internal Action<object> _set;
            internal object _start, _end;
        }

        readonly object _target;
        readonly float _duration;
        readonly TweenParms _p;
        readonly EaseType _ease;
        readonly bool _isFrom;
        internal readonly List<PropTween> _props = new List<PropTween>();
        internal Sequence _owner;
        float _elapsed;
        bool _started;

        internal Tweener(object target, float duration, TweenParms parms, bool isFrom)
        {
            _target = target;
            _duration = duration;
            _p = parms;
            _ease = parms._ease ?? HOTween.defEaseType;
            _isFrom = isFrom;
            foreach (KeyValuePair<string, object> prop in parms._props)
            {
                PropTween pt = Bind(target, prop.Key, prop.Value);
                if (pt == null) continue;
                if (isFrom)
                {
                    pt._start = prop.Value;
                    pt._end = pt._get();
                    pt._set(pt._start);
                }
                _props.Add(pt);
            }
            HOTween.Add(this);
        }

        static PropTween Bind(object target, string name, object value)
        {
            Type type = target.GetType();
            PropertyInfo p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            FieldInfo f = p == null ? type.GetField(name, BindingFlags.Instance | BindingFlags.Public) : null;
            Type memberType = p != null && p.CanRead && p.CanWrite ? p.PropertyType : f?.FieldType;
            // In this stub only float, Vector3, Color and Quaternion members pass this check,
            // because Lerp answers null for every other type. The HOTween library also tweens
            // other types, such as int, Vector2 and Rect, through its plugins. A member of any
            // other type is dropped here with a warning, and the tween runs without it.
            if (memberType == null || value == null || value.GetType() != memberType || Lerp(value, value, 0f) == null)
            {
                UnityEngine.Debug.LogWarning("HOTween: can't tween " + type.Name + "." + name + " to " + value);
                return null;
            }
            var pt = new PropTween { _name = name, _end = value };
            if (p != null) { pt._get = () => p.GetValue(target); pt._set = v => p.SetValue(target, v); }
            else { pt._get = () => f.GetValue(target); pt._set = v => f.SetValue(target, v); }
            return pt;
        }

        static object Lerp(object a, object b, float t)
        {
            switch (a)
            {
                case float f: return f + ((float)b - f) * t;
                case Vector3 v: return Vector3.LerpUnclamped(v, (Vector3)b, t);
                case Color c: return c + ((Color)b - c) * t;
                case Quaternion q:
                {
                    Quaternion e = (Quaternion)b;
                    float sign = q.x * e.x + q.y * e.y + q.z * e.z + q.w * e.w < 0f ? -1f : 1f;
                    var r = new Quaternion(q.x + (sign * e.x - q.x) * t, q.y + (sign * e.y - q.y) * t, q.z + (sign * e.z - q.z) * t, q.w + (sign * e.w - q.w) * t);
                    float m = Mathf.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
                    return m > 0f ? new Quaternion(r.x / m, r.y / m, r.z / m, r.w / m) : e;
                }
                default: return null;
            }
        }

        void Start()
        {
            _started = true;
            if (!_isFrom) foreach (PropTween pt in _props) pt._start = pt._get();
            if (_owner != null || !HOTween.OverwriteOn) return;
            foreach (ABSTweenComponent other in HOTween.Running)
            {
                if (!(other is Tweener old) || old == this || !old._started || !ReferenceEquals(old._target, _target)) continue;
                old._props.RemoveAll(op => _props.Exists(pt => pt._name == op._name));
                if (old._props.Count == 0) old.Kill();
            }
        }

        internal override float Advance(float dt)
        {
            if (_destroyed) return dt;
            if (_target is UnityEngine.Object o && o == null) { Kill(); return dt; }
            _elapsed += dt;
            if (_elapsed < _p._delay) return -1f;
            if (!_started) Start();
            float t = _elapsed - _p._delay, total = _duration * _p._loops;
            bool done = _p._loops > 0 && t >= total;
            Apply(done ? total : t);
            _p._onUpdate?.Invoke();
            if (!done) return -1f;
            Finish(_p._onComplete);
            return t - total;
        }

        // Sets every property for the time t since the start (delay excluded), loops included.
        void Apply(float t)
        {
            int loop = 0;
            float pos = 1f;
            if (_duration > 0f)
            {
                loop = (int)(t / _duration);
                pos = t / _duration - loop;
            }
            if (_duration <= 0f || (_p._loops > 0 && loop >= _p._loops)) { loop = Math.Max(_p._loops - 1, 0); pos = 1f; }
            if (_p._loopType == LoopType.Yoyo && loop % 2 == 1) pos = 1f - pos;
            float eased = HOTween.Ease(_ease, pos);
            foreach (PropTween pt in _props) pt._set(Lerp(pt._start, pt._end, eased));
        }

        /// <summary>Jumps to the end (of the last loop) and finishes, calling OnComplete.</summary>
        public void Complete()
        {
            if (_destroyed) return;
            if (!_started) Start();
            Apply(_duration * Math.Max(_p._loops, 1));
            Finish(_p._onComplete);
        }
    }

    public class Sequence : ABSTweenComponent
    {
        readonly SequenceParms _p;
        readonly List<ABSTweenComponent> _items = new List<ABSTweenComponent>();
        int _current;
        bool _playing;

        /// <summary>A sequence waits for Play.</summary>
        public Sequence(SequenceParms parms)
        {
            _p = parms;
            HOTween.Add(this);
        }

        /// <summary>Adds a tween to play after the ones already appended; the sequence now drives it.</summary>
        public void Append(ABSTweenComponent twMember)
        {
            HOTween.Remove(twMember);
            if (twMember is Tweener tweener) tweener._owner = this;
            _items.Add(twMember);
        }

        public void Play() { _playing = true; }

        public override void Kill()
        {
            foreach (ABSTweenComponent item in _items) item.Kill();
            base.Kill();
        }

        internal override float Advance(float dt)
        {
            if (_destroyed) return dt;
            if (!_playing) return -1f;
            for (; _current < _items.Count; _current++)
            {
                dt = _items[_current].Advance(dt);
                if (dt < 0f) return -1f;
            }
            Finish(_p._onComplete);
            return dt;
        }
    }
}
