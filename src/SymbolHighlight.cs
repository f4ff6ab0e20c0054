/*
 * Base behaviour for a highlight overlay placed on one reel symbol. Setup parents it under the
 * payline controller at a local position and records its column and row. SetupEffectMaterial
 * activates it and points its sprite and effect material at a symbol's sprite, a mask texture and
 * a shader. The two effect methods animate shader floats on that material, while ShowSymbolBorder,
 * FlashColor and Hide are empty hooks for subclasses.
 */
using System.Collections;
using UnityEngine;

public class SymbolHighlight : MonoBehaviour
{
	private const float			HIGHLIGHT_ANIM_STEP = 0.6f;
	
	public tk2dSprite			_effectSprite;
	public Material				_effectMat;
	
	/// <summary>
	/// Static across all instances: the first call to either effect method sets it and starts the
	/// only animation; nothing in this class clears it.
	/// </summary>
	public static bool			_gotHighlightController = false;
	
	public Transform			_t;
	public GameObject			_go;

	public GameObject			_animGo;
	public tk2dAnimatedSprite	_animSprite;

	public Vector3				_oldPos;
	public Vector3				_targetPos;
	public Color				_oldColor;
	public Color				_targetColor;
	public bool					_visible;
	public bool					_animating;
	
	public float				_totalTime;
	public float				_runTime;
	
	public int					_row;
	public int					_col;


	protected virtual void Awake()
	{
		Hide();
	}
	
	public void Setup(Vector3 localPos, int col, int row)
	{
		// Stops effect coroutines from an earlier use before repositioning.
		StopAllCoroutines();
		_t.parent = PaylineController.instance.transform;
		_t.localScale = new Vector3(1f, 1f, 1f);
		
		_row = row;
		_col = col;

		_t.localPosition = localPos;
	}
	
	public virtual void ShowSymbolBorder(Color c, int delayMod = 0) { }
	
	public void SetupEffectMaterial(SymbolValue symbolValue, SymbolSpriteData newSprite, Shader shader, Texture maskTex)
	{
		_go.SetActive(true);
		_effectSprite.gameObject.SetActive(true);
		_effectSprite.SetSprite(newSprite._collection, newSprite._spriteId);
		
		_effectMat.mainTexture = newSprite._collection.inst.spriteDefinitions[newSprite._spriteId].materialInst.mainTexture;
		_effectMat.SetTexture("_MaskTex", maskTex);
		_effectMat.shader = shader;

		_effectSprite.GetComponent<Renderer>().sharedMaterial = _effectMat;	
	}

	public void PlaySymbolEffect_HighlightMask()
	{
		if (!_gotHighlightController)
		{
			_gotHighlightController = true;
			StartCoroutine(HighlightMaskAnimateCor());
		}
	}
	
	protected IEnumerator HighlightMaskAnimateCor()
	{
		float x = HIGHLIGHT_ANIM_STEP;
		while (true)
		{
			_effectMat.SetFloat("_ScrollU", x);
			
			// _ScrollU falls by 0.6 per second without bound: from 0.6 it reaches 0 after one
			// second and -0.6 after two.
			x += Time.deltaTime * -HIGHLIGHT_ANIM_STEP;
			yield return 0;
		}
	}

	public void PlaySymbolEffect_ColorScroll()
	{
		if (!_gotHighlightController)
		{
			_gotHighlightController = true;
			StartCoroutine(ColorScrollAnimateCor());
		}
	}
	
	protected IEnumerator ColorScrollAnimateCor()
	{
		_effectMat.SetFloat("_ScrollU", HIGHLIGHT_ANIM_STEP);

		float t = 0.0f;		
		float currentTime = 0.0f;
	    float endTime = SlotMachine._paylineAnimTime;
		while (true)
		{
			// Fraction of the payline animation time elapsed; it keeps rising past 1, since the
			// loop has no end.
			t = currentTime / endTime;
			_effectMat.SetFloat("_ColorScroll", t);

			yield return 0;
			currentTime += Time.deltaTime;
		}
	}

	public virtual void FlashColor() { }

	public virtual void Hide() { }
}
