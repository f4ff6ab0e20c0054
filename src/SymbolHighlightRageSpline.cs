/*
 * Draws a symbol highlight as a RageSpline outline that traces a rectangle around the symbol and
 * can pulse in colour. ShowSymbolBorder sets the colour and starts a coroutine that waits out an
 * optional staggered delay. It then grows the outline in three timed stages, from the middle of
 * the left edge along the bottom and top to the right. FlashColor tweens the colour with HOTween,
 * and Hide ends any tween and coroutine and switches everything off.
 */
using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class SymbolHighlightRageSpline : SymbolHighlight
{
	private const float			_darkColorTuningValue = -0.5f;
	
	private IRageSpline			_rs;
	public RageSpline			_rageSpline;
	public MeshRenderer			_renderer;
	
	private Tweener				_tweener;


	public Color _Color
	{
		get { return _rs.GetOutlineColor1(); }
		set
		{
			Color newColor = value;
			_rs.SetOutlineColor1(newColor);
			// The second outline colour is the first darkened by 0.5 per channel: (1, 0.8, 0.6)
			// gives (0.5, 0.3, 0.1).
			newColor.r += _darkColorTuningValue;
			newColor.g += _darkColorTuningValue;
			newColor.b += _darkColorTuningValue;
			_rs.SetOutlineColor2(newColor);
		}
	}
	
	public Color _Color2
	{
		get { return _rs.GetOutlineColor1(); }
		set
		{
			Color newColor = value;
			_rs.SetOutlineColor1(newColor);
			// Same as _Color, except the second colour is lightened by 0.25 per channel.
			newColor.r += 0.25f;
			newColor.g += 0.25f;
			newColor.b += 0.25f;
			_rs.SetOutlineColor2(newColor);
		}
	}
	
	protected override void Awake()
	{
		// _rs is taken from the serialized spline before Hide runs; base.Awake is not called.
		_rs = _rageSpline;
		Hide();
	}
	
	public override void ShowSymbolBorder(Color c, int delayMod = 0)
	{
		_rageSpline.enabled = false;
		_renderer.enabled = false;
		
		// Completing a running flash first applies its end colour, which the assignment below then
		// replaces with c.
		if (_tweener != null && !_tweener.destroyed)
			_tweener.Complete();
		
		_Color = c;
		_go.SetActive(true);

		StartCoroutine(ShowSymbolBorderCor(delayMod));
	}
	
	private IEnumerator ShowSymbolBorderCor(int delayMod)
	{
		if (delayMod > 0)
		{
			// Staggers borders: a delayMod of 2 waits two change-animation times.
			yield return new WaitForSeconds(PaylineController.instance._PAYLINE_CHANGE_ANIMATION_TIME * delayMod);
		}
		_rs.ClearPoints();
		_renderer.enabled = true;
		_rageSpline.enabled = true;		

		// Get the symbol size
		float symbolWidth = SlotMachine.instance._symbolWidth/2.0f * 1.06f;
		// Half-sizes are enlarged by 6% and 7% so the outline sits just outside the symbol.
		float symbolHeight = SlotMachine.instance._symbolHeight/2.0f * 1.07f;
		
		// Each stage adds two points, one at index 0 and one later in the list, and slides them
		// apart: left edge first, then bottom and top to the right corners, then down and up to
		// meet at the right middle.
		yield return StartCoroutine(AnimatePoints(0, new Vector3(-symbolWidth, 0, 0), new Vector3(-symbolWidth, -symbolHeight, 0),
			1, new Vector3(-symbolWidth, 0, 0), new Vector3(-symbolWidth, symbolHeight, 0)));
		yield return StartCoroutine(AnimatePoints(0, new Vector3(-symbolWidth, -symbolHeight, 0), new Vector3(symbolWidth, -symbolHeight, 0),
			3, new Vector3(-symbolWidth, symbolHeight, 0), new Vector3(symbolWidth, symbolHeight, 0)));
		yield return StartCoroutine(AnimatePoints(0, new Vector3(symbolWidth, -symbolHeight, 0), new Vector3(symbolWidth, 0, 0),
			5, new Vector3(symbolWidth, symbolHeight, 0), new Vector3(symbolWidth, 0, 0)));
	}
	
	private IEnumerator AnimatePoints(int idx1, Vector3 start1, Vector3 end1, int idx2, Vector3 start2, Vector3 end2)
	{
		_rs.AddPoint(idx1, start1, Vector3.zero, Vector3.zero, 1.0f, false);
		_rs.AddPoint(idx2, start2, Vector3.zero, Vector3.zero, 1.0f, false);
		
		float elapsed = 0;
		float total = PaylineController.instance._PAYLINE_CHANGE_ANIMATION_TIME * 0.6f;
		while (true)
		{
			// Vector3.Lerp clamps t to 1, so the final pass, taken once elapsed reaches total,
			// places both points exactly at their ends.
			float t = elapsed / total;
			_rs.SetPoint(idx1, Vector3.Lerp(start1, end1, t));
			_rs.SetPoint(idx2, Vector3.Lerp(start2, end2, t));
			_rs.RefreshMesh(true, true, false);
			_rs.SetMeshHideFlags(HideFlags.DontSave);
			
			if (elapsed >= total) { break; }
			elapsed += Time.deltaTime;
			yield return 1;
		}
	}

	public override void FlashColor()
	{
		Color color = _Color;
		color.r += 0.25f;
		color.g += 0.25f;
		color.b += 0.25f;
		

		// Tweens the _Color property by name, so its setter also recomputes the darker second
		// colour; 10 yoyo loops give five brighten-and-back pulses, each direction lasting two
		// change times.
		_tweener = HOTween.To(
			this,
			PaylineController.instance._PAYLINE_CHANGE_ANIMATION_TIME * 2.0f,
			new TweenParms()
				.Prop("_Color", color)
				.Loops(10, LoopType.Yoyo)
				.OnComplete(OnFlashColorComplete)
				.Ease(EaseType.Linear)
				.OnUpdate(OnFlashColorUpdate)
		);
	}
	
	private void OnFlashColorUpdate()
	{
		// Refreshes the mesh on each tween step so the new colours appear.
		_rs.RefreshMesh(false, false, false);
	}
	
	private void OnFlashColorComplete()
	{
		_rs.SetMeshHideFlags(HideFlags.DontSave);
	}
	
	public override void Hide()
	{
		// Completing the tween runs it to its end and fires OnComplete before coroutines stop and
		// the outline is switched off.
		if (_tweener != null && !_tweener.destroyed)
		{
			_tweener.Complete();
		}
		StopAllCoroutines();
		_rageSpline.enabled = false;
		_renderer.enabled = false;
		_go.SetActive(false);
	}
}
