/*
 * Draws slot-machine paylines as Vectrosity lines with trailing particle effects, flashes scatter
 * wins with highlight objects, and caps symbol highlights at five. In-a-row wins take one of two
 * paths. The animated path has one coroutine grow the line reel by reel while a second, started
 * after _tailDelay, consumes it from the front of the same VectorLine. The immediate path blinks a
 * fixed line and shadow, or toggles 3D reel symbols. Every VectorLine and particle effect created
 * here is tracked in a list, so HidePayline, ShowPayline and the disable and destroy handlers can
 * reach them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZENLANIX;
using ZENLANIX.Math;
using UnityEngine;
using Vectrosity;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class PaylineVectrosity : PaylineController
{
	[Serializable]
	public class LineSettings
	{
		public Joins Join = Joins.Weld;
	}
	
	/// <summary>
	/// Multiplier applied after a prefab's emission rate is split across live effects; at 1 it
	/// leaves the split rate unchanged.
	/// </summary>
	public const float			_particleEmitCountScale = 1f;
	
	public bool					_showImmediately;
	public LineSettings			Settings;
	public SymbolHighlightRageSpline	_symbolHighlightPrefab;
	
	public bool					_invisible = false;
	public bool					_3dReels = false;
	public bool					ParticleFXOnTrail = false;

	public PaylineFx			_paylineParticlesPrefab;
	public Texture				_paylineTexture;
	public Transform			_scatterHighlightPrefab;
	
	protected List<VectorLine> _vectorLines = new List<VectorLine>();
		
	public float				_paylineParticlesZ = 210.0f;
	public float				_paylineParticlesTrailLifetime = 0.65f;
	/// <summary>
	/// Live particle effects; their count divides each effect's emission rate during animation.
	/// </summary>
	private List<PaylineFx>		_paylineParticles = new List<PaylineFx>();
	
	/// <summary>
	/// Speed factors: a head or tail segment takes 1 / value seconds, so 5 gives 0.2 s per reel
	/// step.
	/// </summary>
	public float				_smoothLineTuningValue = 5.0f;
	public float				_smoothTailTuningValue = 5.0f;
	public float				_darkColorTuningValue = 0.5f;
	/// <summary>
	/// Seconds the tail coroutine waits before it starts consuming the line the head is drawing.
	/// </summary>
	public float				_tailDelay = 1.5f;
	
	/// <summary>
	/// Line width in screen pixels, recomputed in Awake from _PAYLINE_WIDTH and the screen width.
	/// </summary>
	private float				_realPaylineWidthPixels = 10.0f;
	
	private List<Transform>		_scatterHighlights = new List<Transform>();
	/// <summary>
	/// Cap on kept symbol highlights; SetupSymbolHighlightSprites destroys any beyond this.
	/// </summary>
	private const int			NUM_HIGHLIGHTS = 5;
	
	protected override void Awake()
	{
		base.Awake();
		if (enabled)
		{
			instance = this;
			// Scales width by screen width relative to 1200 px, never below a quarter: 2400 px
			// doubles it, while 240 px gives 0.2, which is raised to 0.25.
			_realPaylineWidthPixels = _PAYLINE_WIDTH * Math.Max(0.25f, Screen.width/1200.0f);
			_originalZ = _t.localPosition.z;
		}
	}
	
	void Start()
	{
		// The controller starts inactive; deactivating runs OnDisable, which clears any lines and
		// scatter highlights.
		gameObject.SetActive(false);
	}
	
	void OnDestroy()
	{
		DestroyAllVectorLines();
		DestroyScatterHighlights();
	}

	void OnDisable()
	{
		DestroyAllVectorLines();
		DestroyScatterHighlights();
	}
	
	protected override void ShowInARowMatchPayline(PaylineSymbolPositions payline, bool firstItem, int index)
	{
		// Reactivates lines left inactive by HidePayline before a new one is added.
		ShowPayline();
		if (_showImmediately)
			ShowPaylineImmediately(payline, index);
		else
			ShowPaylineOverTime(payline);
	}
	
	protected override void ShowScatterMatchPayline(PaylineSymbolPositions payline)
	{		
		StartCoroutine(ShowScatterPaylineCor(payline));
	}

	public override void SetupSymbolHighlightSprites()
	{
		base.SetupSymbolHighlightSprites();

		if (_symbolHighlights.Count > NUM_HIGHLIGHTS)
		{
			for (int i = NUM_HIGHLIGHTS; i < _symbolHighlights.Count; ++i)
			{
				Destroy(_symbolHighlights[i].gameObject);
				_symbolHighlights[i] = null;
			}
			// Entries past the cap were destroyed and nulled above; this drops that tail so the
			// list holds exactly NUM_HIGHLIGHTS.
			_symbolHighlights.RemoveRange(NUM_HIGHLIGHTS, _symbolHighlights.Count - NUM_HIGHLIGHTS);
		}
	}

	IEnumerator ShowScatterPaylineCor(PaylineSymbolPositions payline)
	{
		// Nothing is shown without a prefab or when the theme turns scatter highlighting off.
		if (_scatterHighlightPrefab == null) { yield break; }
		if (!SlotMachine.instance._themeConfig._highlightScatterPaylines) { yield break; }

		for (int i = 0; i < payline._positions.Length; ++i)
		{
			Transform h = Utils.InstantiateAsChild(_scatterHighlightPrefab, transform);
			h.position = payline._positions[i];
			ColorableObject colorable = h.GetComponent<ColorableObject>();
			if (colorable != null)
			{ colorable._color = paylineColor; }
			
			if (SlotMachine.instance._themeConfig._scaleSymbolsBasedOnDistance)
			{
				var zeroPos = SlotMachine.instance._uiManagerSlotMachine._reels.position.y;
				// Shrinks the highlight vertically with distance from the reels' y: a position 275
				// units away gives (1100 - 275) / 1100 = 0.75.
				var scale = (1100f - Mathf.Abs(payline._positions[i].y - zeroPos)) / 1100f;
				h.localScale = new Vector3(1, scale, 1);
			}

			_scatterHighlights.Add(h);
		}

		// Highlights live for one payline animation time, then all scatter highlights are removed
		// together.
		yield return new WaitForSeconds(SlotMachine._paylineAnimTime);
		DestroyScatterHighlights();
	}	
	
	private void ShowPaylineOverTime(PaylineSymbolPositions payline)
	{
		// Both coroutines share this line's points3 list: the head appends and extends points
		// while the tail, after its delay, slides and removes the first point.
		VectorLine vectorLine = CreateVectorLine(paylineColor);

		StartCoroutine(AnimatePayline(payline, vectorLine));
		StartCoroutine(AnimatePaylineTail(payline, vectorLine));
	}
	
	private IEnumerator AnimatePaylineTail(PaylineSymbolPositions payline, VectorLine vectorLine)
	{
		yield return new WaitForSeconds(_tailDelay);
		
		const float timeScale = 1f / 1f;
		
		PaylineFx fx = null;
		// Create payline particles
		if (ParticleFXOnTrail)
		{
			// Trail particles follow the moving first point; the object is also scheduled for
			// destruction after _paylineParticlesTrailLifetime.
			fx = CreateParticles(payline._positions[0]);
			Destroy(fx.gameObject, _paylineParticlesTrailLifetime);
		}

		float timer = 0;
		int counter = 1;
		// Direction from the first point to the next; multiplied by timer (0 to 1) it slides the
		// first point along one segment.
		Vector3 angle = vectorLine.points3[counter] - vectorLine.points3[counter - 1];
		while (true)
		{
			timer += Time.deltaTime * timeScale * _smoothTailTuningValue;
			if (timer >= 1.0f)
			{
				++counter;
				timer = 0;
				// Stops once counter reaches _NUM_REELS + 2, then draws once more and leaves the
				// loop to destroy the line.
				if (counter >= _NUM_REELS + 2)
				{
					if (vectorLine.active)
						vectorLine.Draw3D();
					break;
				}
				// Dropping the front point shortens the line by one segment; with fewer than two
				// points left there is no direction, so the slide stops.
				vectorLine.points3.RemoveAt(0);

				if (vectorLine.points3.Count < 2)
				{
					angle = Vector3.zero;
				}
				else
				{
					angle = vectorLine.points3[1] - vectorLine.points3[0];
				}
			}

			// Skips the move when the step count runs past the payline's positions.
			if (counter - 1 < payline._positions.Length)
				vectorLine.points3[0] = payline._positions[counter - 1] + angle * timer;

			if (fx != null)
			{
				// Splits the prefab's emission rate by the number of live effects so overlapping
				// paylines don't multiply density: with two live effects each emits half.
				fx._fx.emissionRate = fx._emissionRate / _paylineParticles.Count * _particleEmitCountScale;
				MoveParticlesTo(fx, vectorLine.points3[0]);
			}
			
			if (vectorLine.active)
				vectorLine.Draw3D();
			
			yield return 1;
		}
		
		// The tail owns the line's destruction; the head coroutine never destroys it.
		DestroyVectorLine(vectorLine);

		if (ParticleFXOnTrail)
		{
			DestroyParticles(fx, delay:2f);
		}
	}
	
	private IEnumerator AnimatePayline(PaylineSymbolPositions payline, VectorLine vectorLine)
	{    
		const float timeScale = 1.0f / 1.0f;
		PaylineFx fx = CreateParticles(payline._positions[0]);
		Destroy(fx.gameObject, _paylineParticlesTrailLifetime);
    
		// Starts with one segment; on the first frame the second point is pulled back to
		// positions[0] + angle * timer and then grows toward positions[1].
		vectorLine.points3.Add(payline._positions[0]);
		vectorLine.points3.Add(payline._positions[1]);
    
		float timer = 0;
		int counter = 1;
		Vector3 angle = payline._positions[counter] - payline._positions[counter - 1];
		while (true)
		{		
			timer += Time.deltaTime * timeScale * _smoothLineTuningValue;
			if (timer >= 1.0f)
			{
				// The index reduces to points3.Count - 1, the last point, which is snapped exactly
				// onto the reel position it was approaching.
				vectorLine.points3[counter - (counter - (vectorLine.points3.Count - 1))] = payline._positions[counter];
				timer = 0;
				++counter;
				if (counter >= _NUM_REELS + 2)
				{
					if (vectorLine.active)
			    		vectorLine.Draw3D();
					break;
				}
				// Stops when the payline has no further positions; the later checks likewise break
				// before an out-of-range index.
				if (counter >= payline._positions.Length)
					break ;
				// Appends the next tip, which is then reset to the point just reached so the new
				// segment starts at zero length: at counter 2, points3 becomes [p0, p1, p1] and
				// the tip slides toward p2.
				vectorLine.points3.Add(payline._positions[counter]);
	     
				if (counter - 1 >= payline._positions.Length)
					break ;
				if (counter >= vectorLine.points3.Count)
					break ;
				vectorLine.points3[counter] = payline._positions[counter - 1];
	      		angle = payline._positions[counter] - payline._positions[counter - 1];
			}


			// Again the last index: the tip moves from positions[counter - 1] by timer times the
			// segment vector.
			int counterPos = counter - (counter - (vectorLine.points3.Count - 1));
			vectorLine.points3[counterPos] = payline._positions[counter - 1] + angle * timer;
			
			if (fx != null)
			{
				fx._fx.emissionRate = fx._emissionRate / _paylineParticles.Count * _particleEmitCountScale;
				MoveParticlesTo(fx, vectorLine.points3[counterPos]);
			}
			
			if (vectorLine.active)
			    vectorLine.Draw3D();
			
			yield return 1;
		}

		// Stops emission and leaves the object for two more seconds before destroying it.
		DestroyParticles(fx, delay:2f);
	}    
	
	private void ShowPaylineImmediately(PaylineSymbolPositions payline, int index)
	{
		StartCoroutine(ShowPaylineImmediatelyCor(payline, index));
	}
	
	private IEnumerator ShowPaylineImmediatelyCor(PaylineSymbolPositions payline, int index)
	{
	  // _invisible suppresses all immediate display.
	  if (_invisible)
	    yield break;
	  if (_3dReels)
	  {
		List<Reel3dSymbolSlot> paylineSymbols = new List<Reel3dSymbolSlot>();
		// One ninth of the animation time per blink step; the five waits below use five ninths in
		// total and end with the symbols on.
		var shortTime = SlotMachine._paylineAnimTime / 9f;
		
		// Collect the symbols concerned
		for (int i = 0; i < payline._paylineResult._count; ++i)
		{
			// Only the first _count reels of the payline take part in the win.
			var symbol = Reel3dManager.instance.GetSymbol(i, payline._symbols[i]);
			paylineSymbols.Add(symbol);
		}
		
		paylineSymbols.ForEach(s => s.TurnOff(false));
		yield return new WaitForSeconds(shortTime);
		paylineSymbols.ForEach(s => s.TurnOn(false));
		yield return new WaitForSeconds(shortTime);
		paylineSymbols.ForEach(s => s.TurnOff(false));
		yield return new WaitForSeconds(shortTime);
		paylineSymbols.ForEach(s => s.TurnOn(false));
		yield return new WaitForSeconds(shortTime);
		paylineSymbols.ForEach(s => s.TurnOff(false));
		yield return new WaitForSeconds(shortTime);
		paylineSymbols.ForEach(s => s.TurnOn(false));
		
	  }
	  else
	  {
		// Half-transparent black shadow, made fully transparent when the payline colour itself has
		// zero alpha.
		Color shadowColor = new Color(0, 0, 0, 0.5f);
		if (paylineColor.a <= 0f)
		    shadowColor.a = 0f;
		VectorLine vectorLineShadow = CreateVectorLine(shadowColor);
		for (int i = 0; i < payline._positions.Length; ++i)
		{
		  // The shadow sits 2 units lower and 1 unit further back in z than the main line; both
		  // shift by -5 z per index so later paylines layer separately: index 2 puts the line at z
		  // - 10 and its shadow at z - 9.
		  vectorLineShadow.points3.Add(payline._positions[i] + new Vector3(0, -2, 1 - index * 5));
		}
		vectorLineShadow.Draw3D();
		
		// Draw up front payline
		VectorLine vectorLine = CreateVectorLine(paylineColor);
		for (int i = 0; i < payline._positions.Length; ++i)
		{
		  vectorLine.points3.Add(payline._positions[i] + new Vector3(0, 0, -index * 5f));
		}
		vectorLine.Draw3D();
	
		// Visible for a quarter, hidden for a quarter, visible for a quarter, then destroyed; the
		// last wait keeps the coroutine alive for the full animation time.
		yield return new WaitForSeconds(SlotMachine._paylineAnimTime / 4f);
		vectorLine.active = false;
		vectorLineShadow.active = false;
		
		yield return new WaitForSeconds(SlotMachine._paylineAnimTime / 4f);
		vectorLine.active = true;
		vectorLineShadow.active = true;
		
		yield return new WaitForSeconds(SlotMachine._paylineAnimTime / 4f);
		DestroyVectorLine(vectorLine);
		
		DestroyVectorLine(vectorLineShadow);

		yield return new WaitForSeconds(SlotMachine._paylineAnimTime / 4f);
	  }
	}
	
	private VectorLine CreateVectorLine(Color color)
	{
		// Created with no points; callers fill points3 before Draw3D.
		VectorLine vectorLine = new VectorLine("Payline",
			new List<Vector3>(),
			_realPaylineWidthPixels,
			LineType.Continuous,
			Settings.Join
		);

		vectorLine.material = _paylineParticlesPrefab._lineMaterial; 
		vectorLine.color = color;
		vectorLine.layer = LayerMask.NameToLayer(Layers.reelsOverlay);
	
		// Registering the line lets HidePayline, ShowPayline and DestroyAllVectorLines reach it.
		_vectorLines.Add(vectorLine);

		return vectorLine;
	}
	
	private void DestroyVectorLine(VectorLine line)
	{
		if (line != null)
		{		
			// Unregistered first so a later bulk destroy does not touch it again.
			_vectorLines.Remove(line);
			VectorLine.Destroy(ref line);
		}
	}
	
	private void DestroyAllVectorLines()
	{
		for (int i = 0; i < _vectorLines.Count; ++i)
		{
			VectorLine vectorLine = _vectorLines[i];
			// Destroy takes the line by ref, so a local copy is passed instead of the list
			// element.
			VectorLine.Destroy(ref vectorLine);
		}
		_vectorLines.Clear();
	
		DestroyAllParticles();
	}
	
	private void DestroyScatterHighlight(Transform highlight)
	{
		if (highlight != null)
		{
			_scatterHighlights.Remove(highlight);
		}
	}

	private void DestroyScatterHighlights()
	{
		foreach (Transform highlight in _scatterHighlights)
		{
			Destroy(highlight.gameObject);
		}
		_scatterHighlights.Clear();
	}
	
	/// <summary>
	/// Lines are only deactivated, not destroyed, so ShowPayline can bring the same lines back;
	/// particle effects are removed outright.
	/// </summary>
	protected override void HidePayline()
	{
		base.HidePayline();
				
		for (int i = 0; i < _vectorLines.Count; ++i)
		{
		  	_vectorLines[i].active = false;
		}
		
		DestroyAllParticles();
	}
	
	protected override void ShowPayline()
	{
		base.ShowPayline();
				
		for (int i = 0; i < _vectorLines.Count; ++i)
		{
			_vectorLines[i].active = true;
		}
	}	
	
	protected override void CreateHighlight()
	{
		int num = _symbolHighlights.Count;
		SymbolHighlightRageSpline highlight = (SymbolHighlightRageSpline)Instantiate(_symbolHighlightPrefab);
		_symbolHighlights.Add(highlight);
		highlight.transform.parent = _t;
		highlight.transform.localPosition = _symbolHighlightPrefab.transform.localPosition;
		// Uses the count from before the add, so the first highlight is named with 0.
		highlight.name = "symbol highlight " + num;
		// Each highlight's sprite renders with the controller's symbol highlight material.
		highlight._effectSprite.SetUv2 = true;
		highlight._effectMat = _symbolHighlightMat;
		highlight._effectSprite.GetComponent<Renderer>().sharedMaterial = _symbolHighlightMat;
	}
	
	private PaylineFx CreateParticles(Vector3 position)
	{
		// probably means there are no particles for the payline at this level
		if (_paylineParticlesPrefab != null)
		{
			PaylineFx newFx = Instantiate(_paylineParticlesPrefab, position, Quaternion.identity) as PaylineFx;
			if (newFx != null)
			{
				newFx._t.position = position;
				if (newFx._fx != null)
				{
					Material mat = newFx._fx.GetComponent<Renderer>().material;
					// Tints only materials whose shader exposes _TintColor.
					if (mat != null && mat.HasProperty("_TintColor"))
					{
						mat.SetColor("_TintColor", paylineColor);
					}
				}
				
				// When paylines are already on show, the new effect is simplified instead of
				// played.
				if (_arePaylinesShown)
				    newFx.Simplify();
				else
				    newFx._fx.Play();

				_paylineParticles.Add(newFx);
				return newFx;
			}
			else { ZENLANIX.Debug.LogError("Payline fx is NULL"); }
		}
		else { ZENLANIX.Debug.LogError("Payline fx prefab is NULL"); }
		
		// Null is returned after logging when the prefab or the instance is missing.
		return null;
	}
	
	private void DestroyParticles(PaylineFx fx, float delay = 2.0f)
	{
		// A null effect is still removed from the list, dropping a null entry.
		if (fx == null) { _paylineParticles.Remove(fx); return ; }
	
		fx._fx.Stop();
		Destroy(fx.gameObject, delay);
		_paylineParticles.Remove(fx);
	}
	
	private void DestroyAllParticles()
	{
		foreach (PaylineFx fx in _paylineParticles)
		{
			// Simplifies each live effect and destroys its PaylineFx component before the list is
			// cleared.
			fx.Simplify();
			Destroy(fx);		
		}
		_paylineParticles.Clear();
	}
	
	private void StopParticles(PaylineFx fx)
	{
		if (fx == null) { return ; }
	
		if (fx._fx != null)
		{
			fx._fx.Stop();
		}
	}
	
	private void MoveParticlesTo(PaylineFx fx, Vector3 newPosition)
	{
		if (fx == null) { return ; }
	
		// Particles are kept at the fixed depth _paylineParticlesZ, whatever the line's z.
		newPosition.z = _paylineParticlesZ;
		fx._t.position = newPosition;
	}
	
	private Color paylineColor
	{
		get
		{
			// The theme colour wins when enabled; otherwise the particle prefab's line tint is
			// used, so the prefab has to be assigned.
			if (SlotMachine.instance._themeConfig._useCustomPaylinesColor)
				return SlotMachine.instance._themeConfig._customPaylinesColor;
			return _paylineParticlesPrefab._lineTint;
		}
	}
}
