/*
 * Holds a payline effect's particle system, line material, trail and tint colours, caching its
 * transform and the particles' emission rate on Awake; Simplify switches the particle object off.
 */
using UnityEngine;

public class PaylineFx : MonoBehaviour 
{
    public ParticleSystem _fx;
	public Material       _lineMaterial;
    public TrailRenderer _trail;
    
    public Color          _lineTint       = Color.white;
    public Color          _particleTint   = Color.white;
    
    [HideInInspector]
    public float           _emissionRate;
    
    [HideInInspector]
    public Transform       _t;
    
    private void Awake()
    {
        _t = transform;
        
        if ( _fx != null )
        {
            _emissionRate = _fx.emissionRate;
        }
    }
    
    public void Simplify()
    {
        if ( _fx != null )
        {
            _fx.gameObject.SetActive( false );
        }
    }
}
