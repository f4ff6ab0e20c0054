// Stand-in for the Unity engine: particle systems, animators and animation curves as plain state.
// No particles are simulated and no clips are played; Play/Pause/Stop record the state.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public float time { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool enableEmission { get; set; } = true;
        public float emissionRate { get; set; } = 10f;

        public void Play(bool withChildren = true) { Each(withChildren, p => { p.isPlaying = true; p.isPaused = false; }); }
        public void Pause(bool withChildren = true) { Each(withChildren, p => { p.isPaused = p.isPlaying || p.isPaused; p.isPlaying = false; }); }
        public void Stop(bool withChildren = true) { Each(withChildren, p => { p.isPlaying = false; p.isPaused = false; }); }
        /// <summary>Removes the particles alive; a stand-in system never has any.</summary>
        public void Clear(bool withChildren = true) { }

        void Each(bool withChildren, Action<ParticleSystem> act)
        {
            if (!withChildren) { act(this); return; }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) act(p);
        }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
    }

    /// <summary>Keeps the state last played on each layer.</summary>
    public class Animator : Behaviour
    {
        AnimatorStateInfo[] _layers = new AnimatorStateInfo[1];

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (layer >= _layers.Length) Array.Resize(ref _layers, layer + 1);
            _layers[layer] = new AnimatorStateInfo { fullPathHash = stateNameHash };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return layerIndex < _layers.Length ? _layers[layerIndex] : new AnimatorStateInfo();
        }
    }

    [Serializable]
    public class AnimationCurve { }
}
