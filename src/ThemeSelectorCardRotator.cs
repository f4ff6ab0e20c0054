/*
 * Staggers card animation across a row of _total cards. Slot _index gets a 6-second window in a
 * cycle of 6 * _total seconds; during that window its particles, Spine animations and Animators
 * run, and at other times they are stopped and rewound. The end of Update works out _isStatic for
 * the current time. The start of the next Update applies it to the lists from FillArrays whenever
 * it has changed, or after OnEnable or ResetState has requested an update. A tile reported as off
 * screen keeps the card static and restarts its schedule.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

public class ThemeSelectorCardRotator : MonoBehaviour 
{
    public int _index;
    public int _total;
    
    private bool _isStatic;
    private bool _prevIsStatic;
    private bool _needUpdate;

    public UITileNew tile;

    void OnEnable()
    {
        // Forces the current state to be reapplied on the first Update after the component is
        // re-enabled.
        _needUpdate = true;
    }

    float _time = 0;

	void Update () 
    {
        // This applies the _isStatic value decided at the end of the previous frame, so a change
        // takes effect one frame later.
        if (_prevIsStatic != _isStatic || _needUpdate)
        {
            _needUpdate = false;

            if (_isStatic)
            {
                PauseParticles();
                SetAnimations();
                SetAnimators(true);
            }
            else
            {
                PlayParticles();
                SetAnimations();
                SetAnimators(false);
            }
        }

        _prevIsStatic = _isStatic;

        // Each card's window is two flashes of 3 seconds each, 6 seconds in total.
        float dur = 2 * 3;      // 2 flashes * 3 seconds duration

        _time += Time.deltaTime;

        // Example with _index 1 and _total 3: the window runs from 6 to 12 seconds and
        // startTimePrev is 12 + 6 * 1 = 18, so the timer restarts after 18 seconds, which is 6 *
        // _total. For _index 0 the window starts at once.
        float startTime = dur * _index;
        float endTime = startTime + dur;     
        
        float startTimePrev = endTime + dur * (_total - _index - 1);

       
        //not on screen, don't play animation
        if(tile.IsTileOffScreen())
        {
            // An off-screen card restarts its schedule from 0, so it waits for its slot again once
            // it is visible.
            _time = 0;
            _isStatic = true;
        }
        else if (_time > 0 && _time < startTime)
        {
            //before start

            _isStatic = true;
        }
        else if (_time >= startTime && _time < endTime)
        {
            //animation in progress

            float time = _time - startTime;

            // The three 2-second ranges meet, so the card runs through its whole window; only the
            // exact values 0, 2 and 4 count as static. A _time exactly equal to startTimePrev
            // matches no branch and keeps the previous state.
            if (
                (time > 0.0f && time < 2) || 
                (time > 2.0f && time < 4) ||
                (time > 4.0f && time < 6)
                )
            {
                _isStatic = false;
            }
            else
            {
                _isStatic = true;
            }
        }
        else if (_time >= endTime && _time < startTimePrev)
        {
            //between but before next rotation
            _isStatic = true;
        }
        else if (_time > startTimePrev)
        {
            //after rotation
            _time = 0;
            _isStatic = true;
        }
	}
    
    /// <summary>
    /// These lists are filled by FillArrays and include inactive objects.
    /// </summary>
    public List<ParticleSystem> _particles;
    public List<SkeletonAnimation> _animations;
    public List<Animator> _animators;

    public void FillArrays(GameObject go)
    {
        _particles = new List<ParticleSystem>(go.GetComponentsInChildren<ParticleSystem>(true));
        _animations = new List<SkeletonAnimation>(go.GetComponentsInChildren<SkeletonAnimation>(true));
        _animators = new List<Animator>(go.GetComponentsInChildren<Animator>(true));
    }

    public void ResetState()
    {
        if (_particles == null)
        {
            return;
        }

        for (int i = 0, count = _particles.Count; i < count; i++ )
        {
            var ps = _particles[i];
            // Existing particles are cleared, paused and rewound. Slot 0 is then marked to animate
            // and every other slot to stay static, and the next Update is forced to reapply the
            // state.
            ps.Clear();
            ps.Pause();
            ps.playOnAwake = false;
            ps.time = 0;
        }

        if (_index == 0)
            _isStatic = false;
        else
            _isStatic = true;

        _needUpdate = true;
    }

    private void PlayParticles()
    {
        if (_particles == null)
        {
            return;
        }

        for (int i = 0; i < _particles.Count; i++)
        {
            if (_particles[i] != null)
            {
                // Each system is restarted with emission on and its time rewound to 0.
                _particles[i].Play();
                _particles[i].enableEmission = true;
                _particles[i].time = 0;
            }
        }
    }

    private void PauseParticles()
    {
        if (_particles == null)
        {
            return;
        }

        for (int i = 0, count = _particles.Count; i < count; i++)
        {
            var ps = _particles[i];
            if (ps != null)
            {
                // Emission is switched off instead of the system being paused, so particles
                // already alive run out on their own.
                ps.enableEmission = false;
                ps.playOnAwake = false;
                ps.time = 0;
            }
        }
    }

    private void SetAnimations()
    {
        if (_animations == null)
        {
            return;
        }

        for (int i = 0, count = _animations.Count; i < count; i++)
        {
            var skel = _animations[i];

            // The pose cannot be reset until the spine has rendered, so it is deferred to its first
            // render; one handler is kept per spine, and it removes itself.
            if (skel.rendered)
            {
                SetAnimation(_isStatic, skel);
            }
            else
            {
                skel.OnRendered -= OnSpineRendered;
                skel.OnRendered += OnSpineRendered;
            }
        }
    }

    private void OnSpineRendered(SkeletonRenderer skeletonRenderer)
    {
        skeletonRenderer.OnRendered -= OnSpineRendered;
        // The state in effect when the spine first renders is used, not the state from when the
        // handler was added.
        SetAnimation(_isStatic, skeletonRenderer as SkeletonAnimation);
    }

    private void SetAnimation(bool pause, SkeletonAnimation anim)
    {
        // Disabling the component freezes the Spine animation, and the entry on track 0 is rewound
        // to time 0.
        anim.enabled = !pause;

        if (anim.state != null)
        {
            TrackEntry te = anim.state.GetCurrent(0);
            if (te != null)
            {
                te.Time = 0;
            }
        }
    }

    private void SetAnimators(bool pause)
    {
        if (_animators == null)
        {
            return;
        }

        for (int i = 0, count = _animators.Count; i < count; i++)
        {
            var anim = _animators[i];
            // Each Animator is enabled or disabled, then rewound to the start of its current state
            // on layer 0, so a resumed animation starts from its first frame.
            anim.enabled = !pause;

            //reset animation to first keyframe
            anim.Play(anim.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0);
        }
    }
}
