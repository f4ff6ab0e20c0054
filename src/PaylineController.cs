/*
 * Drives the win presentation for a list of payline results: ShowPaylineResults resets its flags,
 * shuffles the line colours and starts a coroutine that pulses all results together, then shows
 * each result on its own, may replay the first one, and restarts itself while looping is on. Each
 * displayed result goes through the private ShowPayline, which picks a colour, calls the virtual
 * hooks that subclasses override to draw the line, and plays symbol animations through the
 * SymbolHighlight list. Hide stops every coroutine and symbol animation, and
 * StopAfterNextAnimFinishes ends the loop at its next check. Done-showing listeners fire once per
 * ShowPaylineResults call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FC;

public class PaylineController : MonoBehaviour
{
	private const float _musicFadeVolume = 0.2f;
    
    /// <summary>
    /// Assigned by PaylineMesh.Awake when that component is enabled; HighlightSymbol uses it to
    /// reactivate the object.
    /// </summary>
    public static PaylineController      instance;
   
    public PaylineAnimationStyle _ANIMATION_STYLE;
    public PaylineColors _colorsPrefab;
    
    /// <summary>
    /// Object switched by Show and Hide; the results coroutine only restarts while it is active in
    /// the hierarchy.
    /// </summary>
    public GameObject _go;
    /// <summary>
    /// Transform whose local z SetZ writes.
    /// </summary>
    public Transform _t;

    /// <summary>
    /// Add these in the Slot inspector as highlights that play on the other slot components
    /// </summary>
    public List<SymbolHighlight> _symbolHighlights;

    /// <summary>
    /// True after an in-a-row line is drawn and false after a scatter; PaylineMesh reads it to
    /// choose between tweening to the new line and snapping to it.
    /// </summary>
    protected bool _isPaylineShown;
    protected bool _arePaylinesShown;

    /// <summary>
    /// Colour captured from the mesh when a tween starts; a scatter result reuses it with alpha 0
    /// as the target.
    /// </summary>
    protected Color              _lastColor;
    protected Color              _targetColor;
    /// <summary>
    /// While true, PaylineMesh.Update interpolates vertices; a scatter result clears it to stop any
    /// running tween.
    /// </summary>
    protected bool               _animatingVertChange;

    /// <summary>
    /// Value restored by the parameterless SetZ.
    /// </summary>
    protected float              _originalZ;
    
    public SpriteMaskHelper _defaultSymbolAnimData;
    public Shader _defaultSymbolAnimShaderSlow;
    protected Material _symbolHighlightMat;

    /// <summary>
    /// Whether the results coroutine starts another pass when it finishes.
    /// </summary>
    private bool                 _loop;
    /// <summary>
    /// When true, the first result of the first pass is shown without its message and replayed with
    /// it after the single phase.
    /// </summary>
    private bool                 _skipFirstPaylineText;

    /// <summary>
    /// Duration in seconds of the vertex tween between two lines in PaylineMesh.
    /// </summary>
    public float                 _PAYLINE_CHANGE_ANIMATION_TIME = 0.15f;
    public int                   _NUM_REELS                     = 5;
    public int                   _NUM_SYMBOLS                   = 3;
    /// <summary>
    /// Used by PaylineMesh as the helper's x and y scale, which sets how thick each segment is.
    /// </summary>
    public float                 _PAYLINE_WIDTH                 = 10;
    /// <summary>
    /// Number of waits per step: with 1 pulse and 3 results the all-wins phase waits once and the
    /// single phase waits three times.
    /// </summary>
    public int                   _NUM_PULSES                    = 1;

    /// <summary>
    /// Checked before each single result and before restarting, so a stop lands between results,
    /// not during a wait.
    /// </summary>
    private bool                 _stopAfterNextAnimFinishes;

    private bool				 _firstAnimLoop;

    /// <summary>
    /// Lets the done-showing callback fire once per ShowPaylineResults call even though the
    /// coroutine keeps restarting.
    /// </summary>
    private bool    			 _resultsCallbackOneTimeTrigger;
    private System.Action		 _oneTimeResultsCallback;
    private event System.Action  _doneShowingResultsCallback;

    /// <summary>
    /// Working copy of the colour set, shuffled per results set and walked in order by
    /// GetNextColor.
    /// </summary>
    private List<Color>          _currentColors;
    private int                  _currentColorIdx;
    
    /// <summary>
    /// All marks the combined pulse of every result; Single marks one result shown alone.
    /// </summary>
    public enum Phase
    {
        All,
        Single
    };

    public enum PaylineAnimationStyle
    {
        TweenFromPreviousPayline,
        TweenFromLeftToRight
    }

    /// <summary>
    /// Passed to each symbol's PlaySymbolAnim; ShowPayline only animates symbols while
    /// _animateIcons is true, which is its default.
    /// </summary>
    public class PaylineAnimationState
    {
        public bool _firstLoop;
        public bool _firstItem;
        public bool _animateIcons = true;
        public int _pulseNumber;
        public Phase _phase;
        public PaylineResult _paylineResult;
    }

    protected virtual void Awake()
    {
        // Copies the prefab list so shuffling reorders this copy rather than the prefab's colours.
        _currentColors = new List<Color>(_colorsPrefab._colors8);
    }

    public void ShuffleColors()
    {
        HelperMethods.Shuffle( _currentColors );
        _currentColorIdx = 0;
    }

    public void RestartColors()
    {
        // Rewinds without reshuffling, so each looped pass repeats the same colour order.
        _currentColorIdx = 0;
    }

    public Color GetNextColor()
    {
        // The index keeps growing and wraps by modulo: with 8 colours, index 9 returns colour 1.
        return _currentColors[_currentColorIdx++ % _currentColors.Count];
    }

    /// <summary>
    /// Adds a listener for when the results are done showing. A one time callback is called instead of the others and then cleared.
    /// This is useful so multiple classes can listen for the event on a single slot
    /// </summary>
    public void AddDoneShowingResultsCallback(System.Action cb, bool oneTime = false)
    {
        if(oneTime)
        {
            // Assignment, not +=, so a new one-time callback replaces any pending one.
            _oneTimeResultsCallback = cb;
        }
        else
        {
            _doneShowingResultsCallback += cb;
        }
    }

    public void RemoveDoneShowingResultsCallback(System.Action cb)
    {
        // Only affects the persistent listeners; a pending one-time callback is not removed here.
        _doneShowingResultsCallback -= cb;
    }

    protected void DoneShowingResultsCallback()
    {
        // A pending one-time callback takes precedence, so persistent listeners are skipped on
        // that call and run on the next.
        if(_oneTimeResultsCallback != null)
        {
            _oneTimeResultsCallback();
            _oneTimeResultsCallback = null;
        }
        else if(_doneShowingResultsCallback != null)
        {
            _doneShowingResultsCallback();
        }
    }

    /// <summary>
    /// Debug loop: every 2 seconds shows a line with a random row from 0 to 2 on each of five
    /// reels, then starts itself again.
    /// </summary>
    protected IEnumerator Test()
    {
        yield return new WaitForSeconds( 2 );

        ShowPayline( new PaylineSymbolPositions( new int[] {   Random.Range( 0, 3 ),   Random.Range( 0, 3 ),   Random.Range( 0, 3 ),   Random.Range( 0, 3 ),   Random.Range( 0, 3 ) } ), new PaylineAnimationState (), 0 );

        StartCoroutine( Test() );
    }


    public void ShowPaylineResults ( List<PaylineResult> results, bool skipFirstPaylineText = true, bool loop = true, bool showAllWins = true, bool playFirstSound = true)
    {
        // An empty list returns before anything is shown or any callback fires.
        if ( results.Count == 0 )
        {
            return;
        }

        // Clears a stop request left from an earlier run so it does not end this one.
        _stopAfterNextAnimFinishes = false;

        bool turnPaylineOn = true;
        Show( turnPaylineOn );
        _skipFirstPaylineText = skipFirstPaylineText;
        _loop = loop;
        _firstAnimLoop = true;

        // Armed here and cleared after the first pass, so listeners hear once per call, not once
        // per loop.
        _resultsCallbackOneTimeTrigger = true;

        ShuffleColors();
        // The first pass never skips a line.
        StartCoroutine( ShowPaylineResultsCor( results, false, showAllWins, playFirstSound) );
    }
    

    private void ShowPaylineResult ( PaylineResult result, PaylineAnimationState state, bool showMessage = true, int index = 0 )
    {
		ShowPayline( new PaylineSymbolPositions( result ), state, index );
        if ( showMessage && InformationMessages.instance != null  )
        {
            InformationMessages.instance.ShowPayline( result );
        }
    }

    /// <summary>
    /// One full pass: optional whoosh, optional combined pulse, then each result alone, then the
    /// replay of results[0] and a restart with the next pass's flags.
    /// </summary>
    private IEnumerator ShowPaylineResultsCor ( List<PaylineResult> results, bool skipFirstPayline = false, bool showAllWins = true, bool playFirstSound = true)
    {
        if ( results.Count == 0 )
        {
            yield break;
        }

        // Snapshot of the first-pass flag; cleared after the first single display so only that one
        // is treated as the first item.
        bool firstAnim = _firstAnimLoop;
        bool firstSkip = false;
        bool skipFirstPending = true;
        bool needToPlayStartEffect = false;
        // True when not free spinning; only then can the combined phase trigger the whoosh.
        bool eventSlot = !SlotMachine.instance._model._isFreeSpinning;
		   
        if (showAllWins && results.Count > 0 && eventSlot)
        {
            needToPlayStartEffect = true;
        }

        // play the whoosh effect once on the first loop
        if ( needToPlayStartEffect && playFirstSound && _firstAnimLoop && firstAnim )
        {
            bool playStartEffect = true;

            // Without a handler the sound plays.
            bool playWinEffect = SlotMachine.instance.ShouldPlayWinLineWhooshSound != null ?  SlotMachine.instance.ShouldPlayWinLineWhooshSound() : playStartEffect;

            if ( playWinEffect )
            {
                AudioPlayer.instance.PlayRandomSoundEffect( AudioPlayer.instance._globalAudio._winLineWoosh );
            }
        }

        // Every result is drawn in the same frame, then one wait per pulse, so the last drawn line
        // is what stays on screen.
        if(showAllWins)
        {
            // show all results for a few loops
            for (int pulse = 0; pulse < _NUM_PULSES; pulse++)
            {
                int i = 0;

                foreach(PaylineResult result in results)
                {
                    PaylineAnimationState state = new PaylineAnimationState();
                    state._firstLoop = false;
                    state._firstItem = false;
                    state._pulseNumber = pulse;
                    state._phase = Phase.All;
                    ShowPaylineResult(result, state, true,i);

                    ++i;
                }
                    
                yield return new WaitForSeconds( SlotMachine._paylineAnimTime );
            }
        }

        // now show all the results individually for a few loops
        for ( int i = 0; i < results.Count; ++i )
        {
            PaylineResult result = results[i];

            // A stop request ends the pass before the next result, skipping the replay, the
            // callback and the restart.
            if ( _stopAfterNextAnimFinishes )
            {
                yield break;
            }

            PaylineAnimationState state = new PaylineAnimationState();

            state._phase = Phase.Single;
            state._paylineResult = result;

            for ( int pulse = 0; pulse < _NUM_PULSES; ++pulse)
            {
                state._pulseNumber = pulse;
                // The first single display of the first pass gets _firstItem true, which makes
                // ShowPayline run the staggered PaylineHighlight on its symbols.
                if ( firstAnim )
                {
                    firstAnim = false;
                    state._firstLoop = _firstAnimLoop;
                    state._firstItem = true;

                    if ( _skipFirstPaylineText )
                    {
                        firstSkip = true;
                        ShowPaylineResult( result, state, false, i ); // show it on the first loop the first time, without the message, to avoid a flash
                    }
                    else
                    {
                        ShowPaylineResult( result, state, true, i );
                    }
                }
                else
                {
                    // skipFirstPayline is true only on the pass started right after a first pass
                    // that replayed results[0], so that pass drops the first pulse of results[0];
                    // with one pulse it is not shown twice in a row.
                    if( skipFirstPending && skipFirstPayline )
                    {
                        skipFirstPending = false;
                        continue;
                    }

                    state._firstLoop = _firstAnimLoop;
                    // firstAnim is already false in this branch, so only the very first display
                    // counts as the first item.
                    state._firstItem = firstAnim;
                    ShowPaylineResult( result, state, true, i );
                }
				
                yield return new WaitForSeconds( SlotMachine._paylineAnimTime );
            }

			// A Hi_Scatter result ends the single phase after its pulses, so later results are not
			// shown alone in this pass.
			if(result._symbol == SymbolValue.Hi_Scatter)
			{
				break;
			}
        }
        
        // show the first payline result once more after the singles show
        if (firstSkip)
        {
            // firstSkip is set only when the first result was shown without its message, so this
            // pulses results[0] with it.
            for (int i = 0; i < _NUM_PULSES; i++)
            {
                PaylineAnimationState pas = new PaylineAnimationState();
                pas._firstLoop = false;
                pas._firstItem = false;
                pas._pulseNumber = i;
                pas._paylineResult = results[0];
                pas._phase = Phase.Single;
                ShowPaylineResult( results[0], pas, true, 0 );

                yield return new WaitForSeconds( SlotMachine._paylineAnimTime );
            }
        }

        // turn off the first loop 
        if ( _firstAnimLoop )
        {
            _firstAnimLoop = false;
        }

        // trigger the callback as we are done showing the results
        if( _resultsCallbackOneTimeTrigger)
        {
            // Cleared before invoking, so a restarted pass does not fire the callback again.
            _resultsCallbackOneTimeTrigger = false;

            DoneShowingResultsCallback();
        }

        // and loop again
        if ( _go.activeInHierarchy )
        {
            if ( _stopAfterNextAnimFinishes )
            {
                yield break;
            }

            if ( _loop )
            {
                RestartColors();
                // Later passes pass showAllWins false, so they skip the combined pulse and the
                // whoosh and show only single results.
                StartCoroutine( ShowPaylineResultsCor( results, firstSkip, false, true ) );    
            }
        }
        else
        {
            FC.Debug.Log( "not looping because we are disabled" );
        }
    }

    /// <summary>
    /// No-op hook; PaylineMesh overrides it to set or tween the line mesh.
    /// </summary>
    protected virtual void ShowInARowMatchPayline( PaylineSymbolPositions payline, bool firstLoop, int index )
    {
    }

    protected virtual void ShowScatterMatchPayline( PaylineSymbolPositions payline )
    {
    }

    /// <summary>
    /// No-op hook; PaylineMesh overrides it to build and cache the mesh for a new payline.
    /// </summary>
    protected virtual void CreatePayline ( PaylineSymbolPositions payline )
    {
    }

    /// <summary>
    /// symbolHighlightCounter must index into _symbolHighlights; the symbol lookup uses symbolId as
    /// given while Setup receives symbolId - 1, and the highlight's z is set to 0.
    /// </summary>
    public void HighlightSymbol( int reelId, int symbolId, int symbolHighlightCounter )
    {
        SlotReelSymbol symbol = SlotMachine.instance.GetSymbolForPosition( reelId, symbolId );
        PaylineController.instance.gameObject.SetActive( true );
        Vector3 highlightPosition = symbol._t.position;
        highlightPosition.z = 0;
        _symbolHighlights[symbolHighlightCounter].gameObject.SetActive( true );
        _symbolHighlights[symbolHighlightCounter].Setup( highlightPosition, reelId, symbolId - 1 );
        SymbolHighlight._gotHighlightController = false;
        symbol.PlaySymbolAnim( _symbolHighlights[symbolHighlightCounter], new PaylineAnimationState() );
    }

    /// <summary>
    /// Render the payline and play the animations for the win. If on the first item of the first animation loop then do the highlighting
    /// </summary>
    private void ShowPayline ( PaylineSymbolPositions payline, PaylineAnimationState state, int index )
    {
        SymbolHighlight._gotHighlightController = false;
        // Parallel arrays: entry i is row symbolPositions[i] on reel reelPositions[i].
        int[] symbolPositions = payline._paylineResult._symbolPositions;
        int[] reelPositions = payline._paylineResult._reelPositions;

        switch ( payline._paylineResult._match )
        {
            case PaylineResultMatchType.InARow:
                // With 1024 paylines no line is drawn, but a colour is still taken so the colour
                // sequence advances the same way.
                if(!SlotMachine.instance._themeConfig._use1024Paylines)
                {
                    CreatePayline( payline );

                    _targetColor = GetNextColor();

                    // render the payline
                    ShowInARowMatchPayline( payline, state._firstItem, index );
                }
                else
                {
                    _targetColor = GetNextColor();
                }

                // highlight, play anim
                if ( state._firstLoop && state._firstItem )
                {
                    // start animation immediately
                    for ( int i = 0; i < symbolPositions.Length; ++i )
                    {
                        // Rows are offset by SlotReelModel.EXTRA_SYMBOLS_TOP before lookup; the
                        // delay staggers by position, so index 0 starts at 0 s and index 4 at 0.4
                        // s.
                        SlotReelSymbol symbol = SlotMachine.instance.GetSymbolForPosition( reelPositions[i], symbolPositions[i] + SlotReelModel.EXTRA_SYMBOLS_TOP );
                        symbol.PaylineHighlight( i * 0.1f );
                    }
                }
                
                _isPaylineShown = true;
                break;

            case PaylineResultMatchType.Scatter:
                // A scatter hides the line and clears the shown flag, so the next in-a-row line
                // snaps into place instead of tweening.
                HidePayline();
                _targetColor = _lastColor;
                _targetColor.a = 0f;
                _isPaylineShown = false;
                _animatingVertChange = false;
                ShowScatterMatchPayline( payline );
                break;

            case PaylineResultMatchType.None:
                break;
        }

		// Reel of the last tall symbol animated in 1024 mode, so consecutive positions of one tall
		// symbol on the same reel play it once.
		int lastReelPlayedAnimation = -1;
		
        if ( state._animateIcons && symbolPositions != null )
        {
			if ( SlotMachine.instance._reels.Count > 0 )
			{
                for ( int i = 0; i < symbolPositions.Length; ++i )
                {
                    bool showAnim = false;

                    bool preventDoublePlay = false;

                    // In 1024 mode every position animates; otherwise only the first _count
                    // positions, e.g. _count 3 on five reels animates positions 0 to 2.
                    if(SlotMachine.instance._themeConfig._use1024Paylines)
                    {
                        showAnim = true;
                        preventDoublePlay = true;
                    }
                    else if(i < payline._paylineResult._count)
                    {
                        showAnim = true;
                    }
                   

                    // When real symbol positions are listed they override the rule above: only
                    // positions found in that list animate.
                    if(payline._paylineResult._realSymbolPositions.Count > 0)
                    {
                        SymbolPosition temp = payline._paylineResult._realSymbolPositions.Find(a => a._position == symbolPositions[i] && a._reel == reelPositions[i]);

                        if(temp != null)
                        {
                            showAnim = true;
                        }
                        else
                        {
                            showAnim = false;
                        }
                    }
                    
                    // Positions with their own highlight use it; the rest share highlight 0, or
                    // null when the list is empty.
                    if ( i < _symbolHighlights.Count )
                    {

                        if (showAnim)
                        {
                            SlotReelSymbol symbol = payline.GetSymbolForIdx( i );
                            symbol.PlaySymbolAnim(_symbolHighlights[i], state );
                        }
                    }
                    else
                    {
                        if(showAnim)
                        {
                            SlotReelSymbol symbol = payline.GetSymbolForIdx(i);

                            // Compares only with the previously played reel, so it relies on a
                            // tall symbol's positions coming one after another.
                            if(preventDoublePlay && symbol._attachedTallSymbol != null)
                            {
                                if(lastReelPlayedAnimation == symbol._reelId)
                                {
                                    showAnim = false;
                                }
                                else
                                {
                                    lastReelPlayedAnimation = symbol._reelId;
                                }
                            }

                            if(showAnim)
                            {
                                symbol.PlaySymbolAnim(_symbolHighlights.Count > 0 ? _symbolHighlights[0] : null, state );
                            }
                        }
                    }
                }
			}
        }
    }

    /// <summary>
    /// Stops symbol animations and every coroutine on this component, which ends the results loop,
    /// then hides highlights, the object and the line.
    /// </summary>
    public void Hide()
    {
        SlotReelSymbol.StopAllAnimations();

        StopAllCoroutines();

        foreach( SymbolHighlight highlight in _symbolHighlights )
        {
            if( highlight != null )
            {
                highlight.Hide( );
            }
        }

        _go.SetActive( false );
        enabled = false;
        HidePayline();
    }

    public void Show( bool turnPaylineOn )
    {
        _go.SetActive( true );
        enabled = true;
        // Only calls the ShowPayline hook; it does not draw a specific line.
        if ( turnPaylineOn )
        {
            ShowPayline();
        }
    }

    protected virtual void HidePayline ()
	{
		// With no SlotMachine the reel count is 0 and the loop does nothing; otherwise each symbol
		// sprite's local position is reset to zero.
		int numReels = SlotMachine.instance != null ? SlotMachine.instance._model._numReels : 0;
        if(SlotMachine.instance != null && SlotMachine.instance._reels.Count >= numReels)
        {
            for ( int reelId = 0; reelId < numReels; reelId++ )
            {
                int numSymbols = SlotMachine.instance._model._reels[reelId]._numSymbols;
                for ( int symbolId = 0; symbolId < numSymbols; symbolId++ )
                {
                    if(SlotMachine.instance._reels[reelId] != null && SlotMachine.instance._reels[reelId]._symbolsList != null)
                    {
                        SlotReelSymbol symbol = SlotMachine.instance._reels[reelId]._symbolsList[symbolId];
                        symbol._sprite.transform.localPosition = Vector3.zero;
                    }
                }

            }
        }
    }

    protected virtual void ShowPayline ()
    {
    }
    
    protected virtual void CreateHighlight()
    {
    }

	private void OnDestroy()
	{
		if (_symbolHighlightMat != null)
		{
			// Destroys the highlight material this component holds and clears the reference.
			Destroy(_symbolHighlightMat);
			_symbolHighlightMat = null;
		}
	}

    /// <summary>
    /// Restores the z stored in _originalZ.
    /// </summary>
    public void SetZ()
    {
        SetZ( _originalZ );
    }

    public void SetZ( float z )
    {
        Vector3 pos = _t.localPosition;
        pos.z = z;
        _t.localPosition = pos;
    }
    
    public virtual void SetupSymbolHighlightSprites( )
    {

    }

    public void StopAfterNextAnimFinishes()
    {
        // Read by the results coroutine at its next check; Hide is the immediate way to stop.
        _stopAfterNextAnimFinishes = true;
    }

    public float GetPaylineChangeAnimationTime ()
    {
        return _PAYLINE_CHANGE_ANIMATION_TIME;
    }
}
