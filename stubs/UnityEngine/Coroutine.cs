// Stand-in for the Unity engine: coroutines and the yield instructions the game uses. A coroutine
// is a stack of IEnumerators stepped by EngineHost after Update.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class Coroutine
    {
        readonly MonoBehaviour _owner;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal readonly string _methodName;
        float _resumeTime = float.MinValue;
        object _waitFor;
        internal bool _done;
        int _steppedFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            _owner = owner;
            _methodName = methodName;
            _stack.Push(routine);
        }

        internal bool Runs(IEnumerator routine) { return _stack.Count > 0 && _stack.ToArray()[_stack.Count - 1] == routine; }

        internal void Stop()
        {
            _done = true;
            _stack.Clear();
            _owner._coroutines.Remove(this);
        }

        bool Waiting()
        {
            if (Time.time < _resumeTime) return true;
            if (_waitFor is Coroutine co) return !co._done;
            if (_waitFor is WWW www) return !www.isDone;
            if (_waitFor is AsyncOperation op) return !op.isDone;
            return false;
        }

        // Runs the coroutine until its next yield that waits; called once a frame.
        internal void Step()
        {
            if (_done || _steppedFrame == Time.frameCount || Waiting()) return;
            _steppedFrame = Time.frameCount;
            _waitFor = null;
            while (_stack.Count > 0 && !_done)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!more)
                {
                    if (_done) return;   // it stopped itself (StopCoroutine from inside)
                    _stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds w) _resumeTime = Time.time + w._seconds;
                else if (y is Coroutine || y is WWW || y is AsyncOperation) _waitFor = y;
                return;
            }
            if (!_done) Stop();
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }
}
