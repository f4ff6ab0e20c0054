/*
 * Shows the wild multiplier value over the reels after a triggered spin. A static container,
 * created hidden in Start, is shown for the length of free spins. When the reels stop with
 * WildsMultiplier triggered, a fresh container and a WildsMultiplierAnimation are spawned and the
 * static container is hidden. The next spin start destroys both spawned objects and shows the
 * static container again if free spins are still running.
 */
using UnityEngine;
using FC;

public class WinMultiplierAnimation : MonoBehaviour
{
    public GameObject _animationContainerPrefab;
    public GameObject _animationContainerStaticPrefab;
    public WildsMultiplierAnimation _animationPrefab;
    public Transform _anchor;
    
    private GameObject _animationContainer;
    private GameObject _animationContainerStatic;

    private WildsMultiplier _wildsMultiplier;
    private SlotMachine _slotMachine;

    private WildsMultiplierAnimation _multiplierAnimation;
    
    /// <summary>
    /// Follows the free-spins events only when the static container exists, so that OnSpinStart
    /// knows whether to show it.
    /// </summary>
    private bool _freeSpinning;
    
    private void Awake()
    {
        _slotMachine = SlotMachine.instance;
        _wildsMultiplier = _slotMachine._model.GetCustomMechanics<WildsMultiplier>();
        _slotMachine.OnReelsStopped += OnReelsStopped;
        _slotMachine.OnSpinStart += OnSpinStart;
    }

    private void Start()
	{
        _animationContainerStatic = GameObject.Instantiate(_animationContainerStaticPrefab) as GameObject;
        _animationContainerStatic.transform.parent = SlotMachine.instance._reelsHolder;
        _animationContainerStatic.transform.localPosition = _anchor.transform.localPosition;

        // Stays hidden until OnStartFreeSpins.
        _animationContainerStatic.SetActive(false);
        
        // These two are subscribed in Start and the others in Awake; OnDestroy releases all four.
        _slotMachine.OnStartFreeSpins += OnStartFreeSpins;
        _slotMachine.OnEndFreeSpins += OnEndFreeSpins;
	}
    
    private void OnDestroy()
    {
        _slotMachine.OnReelsStopped -= OnReelsStopped;
        _slotMachine.OnSpinStart -= OnSpinStart;

        _slotMachine.OnStartFreeSpins -= OnStartFreeSpins;
        _slotMachine.OnEndFreeSpins -= OnEndFreeSpins;

        if(_animationContainer != null)
            Destroy(_animationContainer);
        
        if(_animationContainerStatic != null)
            Destroy(_animationContainerStatic);

        if(_multiplierAnimation != null)
            Destroy(_multiplierAnimation.gameObject);
    }
    
    private void OnReelsStopped()
    {
        if(_wildsMultiplier != null && _wildsMultiplier._triggered)
        {
            // Ends as the last wild entry's multiplier; with no entries it stays 0 and nothing is
            // spawned. Example: entries of 2 then 5 give 5.
            int multiplier = 0;
            foreach (WildsMultiplier.WildEntry entry in _wildsMultiplier._wilds)
                multiplier = entry._multiplier;
            
            if (_animationContainerPrefab != null && multiplier > 0)
            {
                // Replaced on each triggered spin; OnSpinStart destroys the previous one first.
                _animationContainer = GameObject.Instantiate(_animationContainerPrefab) as GameObject;
                _animationContainer.transform.parent = SlotMachine.instance._reelsHolder;
                _animationContainerStatic.transform.localPosition = _anchor.transform.localPosition;
                _animationContainer.transform.localPosition = _anchor.transform.localPosition;
                
                PlayMultiplierAnimation(multiplier, _animationContainer.transform);
            }
        }
    }

    private void OnStartFreeSpins(int numSpins)
    {
        if (_animationContainerStatic != null)
        {
            _animationContainerStatic.SetActive(true);
            _freeSpinning = true;
        }
    }
    
    private void OnEndFreeSpins(double freeSpinPayout)
    {
        if (_animationContainerStatic != null)
        {
            _animationContainerStatic.SetActive(false);
            _freeSpinning = false;
        }
    }

    private void OnSpinStart()
    {
        if (_animationContainer != null)
            Destroy(_animationContainer);

        if (_freeSpinning)
        {
            _animationContainerStatic.gameObject.SetActive(true);
        }

        if (_multiplierAnimation != null)
            Destroy(_multiplierAnimation.gameObject);
    }

    /// <summary>
    /// Without the animation prefab, the container is spawned but no value is shown.
    /// </summary>
    private void PlayMultiplierAnimation(int multiplier, Transform symbol)
    {
        if (_animationPrefab == null)
            return;

        // The static container stays hidden while the spawned value is on screen, until the next
        // spin start.
        _animationContainerStatic.gameObject.SetActive(false);

        WildsMultiplierAnimation anim = Object.Instantiate(_animationPrefab) as WildsMultiplierAnimation;
        
        WildsMultiplierAnimation m_animator = anim;
        
        if (m_animator != null)
        {
            // Placed at the container's position shifted -300 on z, and parented to the slot
            // machine rather than the container.
            Vector3 pos = symbol.position + new Vector3(0f, 0f, -300f);
            
            m_animator._t.parent = _slotMachine._t;
            m_animator._t.position = pos;

            m_animator.AnimateX(multiplier, false);
            
            _multiplierAnimation = m_animator;
        }
    }
}
