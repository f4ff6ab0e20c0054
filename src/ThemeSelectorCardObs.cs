/*
 * Builds a lobby card's visual states and switches between them. In play mode, Awake instantiates
 * the animated card, attaches a ThemeSelectorCardRotator to its animation root and creates the
 * unlock animation hidden. It then clones the animated card into a frozen, darkened grayed copy.
 * MakeGrayed, MakeAnimated and MakeUnlock each activate one state and deactivate the others,
 * through the list filled at the end of Awake. Outside play mode nothing is instantiated, so that
 * list holds only a preassigned _animation and nulls.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ThemeSelectorCardObs : MonoBehaviour
{
    public Transform _unlockAnimationPrefab;
    public Transform _animationPrefab;
    public Transform _borderPrefab;

    public int _rotatorIndex;
    public int _rotatorTotal;
    
    //animation, grayed animation, lock, unlock
    public Transform _animation;
    private Transform _grayedAnimation;
    private Transform _unlockAnimation;

    private List<Transform> _allAnimations;

    public FCSymbolMask _mask
    {
        get;
        private set;
    }

    public bool _isAnimating = false;

    private ThemeSelectorCardRotator _rotator;

    void Awake()
    {
         _allAnimations = new List<Transform>();
         
        if (Application.isPlaying)
        {
            // Instantiation happens only when no animation is preassigned; a preassigned
            // _animation gets no rotator and no mask from here.
            if (_animation == null && _animationPrefab != null)
            {
                _animation = Utils.InstantiateAsChild(_animationPrefab, transform);

                var tsc = _animation.GetComponent<ThemeSelectorCard>();

                if (tsc != null)
                {
                    _mask = tsc._mask;
                    
                    _rotator = tsc._animationRoot.gameObject.AddComponent<ThemeSelectorCardRotator>();
                    // The rotator receives this card's slot index and total for its staggered
                    // schedule, and collects the particles, Spine animations and Animators of the
                    // whole card, including inactive ones.
                    _rotator._index = _rotatorIndex;
                    _rotator._total = _rotatorTotal;
                    _rotator.FillArrays(tsc.gameObject);
                }
            }

            if (_unlockAnimation == null && _unlockAnimationPrefab != null)
            {
                _unlockAnimation = Utils.InstantiateAsChild(_unlockAnimationPrefab, transform);
                _unlockAnimation.gameObject.SetActive(false);
            }

            // The grayed copy is created after _animation exists, because it is cloned from it.
            if (_grayedAnimation == null)
            {
                CreateGrayed();
            }
        }

        // The list order is grayed, animated, unlock; null entries are skipped when states are
        // switched.
        _allAnimations.Add(_grayedAnimation);
        _allAnimations.Add(_animation);
        _allAnimations.Add(_unlockAnimation);
    }

    public void ResetRotator()
    {
        if (_rotator != null)
        {
            // Copies the current public values, so changes to _rotatorIndex or _rotatorTotal made
            // after Awake reach the existing rotator.
            _rotator._index = _rotatorIndex;
            _rotator._total = _rotatorTotal;
        }
    }

    public void MakeGrayed()
    {
        _isAnimating = false;
        
        DisableAllExcept(_grayedAnimation);

        if (_rotator != null)
        {
            //need to restore state of particle systems in ThemeSelectorCardRotator
            _rotator.ResetState();
        }
    }

    public void MakeAnimated()
    {
        _isAnimating = true;

        DisableAllExcept(_animation);

    }

    public void MakeUnlock()
    {
        // The animated card's mask is hidden so that only the unlock animation's own mask stays
        // active.
        if (_mask != null)
        {
            _mask.gameObject.SetActive(false);
        }

        DisableAllExcept(_unlockAnimation);

        FCSymbolMask unlockSymbolMask = _unlockAnimation.GetComponentInChildren<FCSymbolMask>();
        if (unlockSymbolMask != null)
        {
            unlockSymbolMask.SetUniqueId(3);
        }
    }

    private void DisableAllExcept(Transform anim)
    {
        // The chosen state is activated first, then every other non-null entry is deactivated;
        // passing null deactivates them all.
        if (anim != null)
        {
            anim.gameObject.SetActive(true);
        }

        for (int i = 0; i < _allAnimations.Count; i++)
        {
            if (_allAnimations[i] != anim && _allAnimations[i] != null) 
            {
                _allAnimations[i].gameObject.SetActive(false);
            }
        }
    }

    private void CreateGrayed()
    {
        // The whole card hierarchy is moved to the ui layer before cloning, so the grayed copy
        // inherits that layer.
        UITools.SetLayer(this.gameObject, LayerMask.NameToLayer(Layers.ui));

        if (_animation != null)
        {
            // The copy includes the rotator added in Awake. Destroy removes that rotator and the
            // DelayedActivation component only at the end of the frame, while the particle objects
            // below are removed at once with DestroyImmediate.
            var grayedAnimation = GameObject.Instantiate(_animation) as Transform;
            if (grayedAnimation != null)
            {
                grayedAnimation.name = "grayed";
                grayedAnimation.SetParent(transform, false);
                grayedAnimation.localPosition = Vector3.zero;

                //remove spin
                Destroy(grayedAnimation.GetComponentInChildren<ThemeSelectorCardRotator>());
                Destroy(grayedAnimation.GetComponentInChildren<DelayedActivation>());
                
                var particles = grayedAnimation.GetComponentsInChildren<ParticleSystem>(true);
                foreach (var ps in particles)
                {
                    if (ps != null)
                    {
                        DestroyImmediate(ps.gameObject);
                    }
                }
                
                var spines = grayedAnimation.GetComponentsInChildren<SkeletonAnimation>(true);
                foreach (var skel in spines)
                {
                    // Each Spine animation in the copy is frozen with a time scale of 0 and tinted
                    // 0.3 grey at alpha 0.7.
                    skel.timeScale = 0f;
                    skel.overrideVertexColor = true;
                    skel.vertexColor = new Color(0.3f, 0.3f, 0.3f, 0.7f);
                }

                var masks = grayedAnimation.GetComponentsInChildren<SpriteMask>(true);
                foreach (var mask in masks)
                {
                    if (mask != null)
                    {
                        // Sprite mask objects are removed from the copy entirely, along with their
                        // game objects.
                        Destroy(mask.gameObject);
                    }
                }

                //disable it
                _grayedAnimation = grayedAnimation;
                _grayedAnimation.gameObject.SetActive(false);

            }
        }
    }
}
