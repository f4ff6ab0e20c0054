// Stand-in for the HOTween tween library (Holoville.HOTween): TweenParms and SequenceParms, the
// chained settings of a tween (properties and end values, ease, delay, loops, callbacks) and of a
// sequence. Holoville.HOTween.Core holds the callback delegate.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> _props = new List<KeyValuePair<string, object>>();
        internal EaseType? _ease;
        internal float _delay;
        internal int _loops = 1;
        internal LoopType _loopType = LoopType.Restart;
        internal TweenDelegate.TweenCallback _onComplete, _onUpdate;

        public TweenParms Prop(string propName, object endValue) { _props.Add(new KeyValuePair<string, object>(propName, endValue)); return this; }
        public TweenParms Ease(EaseType easeType) { _ease = easeType; return this; }
        public TweenParms Delay(float delay) { _delay = delay; return this; }
        /// <summary>Plays loops times (-1: for ever); Yoyo plays every second loop backwards.</summary>
        public TweenParms Loops(int loops, LoopType loopType) { _loops = loops; _loopType = loopType; return this; }
        public TweenParms OnComplete(TweenDelegate.TweenCallback function) { _onComplete = function; return this; }
        public TweenParms OnUpdate(TweenDelegate.TweenCallback function) { _onUpdate = function; return this; }
    }

    public class SequenceParms
    {
        internal TweenDelegate.TweenCallback _onComplete;

        public SequenceParms OnComplete(TweenDelegate.TweenCallback function) { _onComplete = function; return this; }
    }
}

namespace Holoville.HOTween.Core
{
    public static class TweenDelegate
    {
        public delegate void TweenCallback();
    }
}
