/*
 * Plays symbol animations on cameras of their own, away from the reels, and reuses the cameras and
 * spawned animations across calls. PlayAnimation finds or creates the camera for a reel symbol,
 * then finds or creates an animation keyed by symbol value, source and tall height. It parks each
 * new animation at the first free slot in _positions, sets the camera's depth and moves the camera
 * so the animation lines up with the reel symbol. PauseAnimation and ResetForSpin only deactivate
 * objects so later calls can reuse them; CleanAnimations destroys the animations and frees the
 * slots, but cameras stay listed. Awake sets the static instance, so other code can use it only
 * after Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class OffScreenCameras : MonoBehaviour
{
	/// <summary>
	/// The final camera depth is one of these bases plus the symbol's offset, e.g. Reels with
	/// offset 0.2 gives 3.7 and Symbols gives 1.3; Unity draws cameras with a higher depth later,
	/// on top.
	/// </summary>
	private const float _REELS_CAMERA_DEPTH = 3.5f;
	private const float _SYMBOLS_CAMERA_DEPTH = 1.1f;
	
	public tk2dCamera _cameraPrefab;
	public Transform _animationsRoot;
	/// <summary>
	/// Each new animation takes one slot, which stays busy until CleanAnimations, so the number of
	/// slots caps how many distinct animations can exist between cleanups.
	/// </summary>
	public List<SymbolPos> _positions = new List<SymbolPos>();

	/// <summary>
	/// Applied only to cameras at creation; changing it later does not reach cameras that already
	/// exist.
	/// </summary>
	[HideInInspector] public float _zoomFactor = 1f;
	[HideInInspector] public Vector3 _camOffset = Vector3.zero;

	/// <summary>
	/// Filled lazily from SlotMachine.instance on the first PlayAnimation; _paylineColor reads
	/// through it, so that property works only after that call.
	/// </summary>
	private SlotMachine _slotMachine;

	public static OffScreenCameras instance;

	private int _offScreenCameraId;
    protected float _defaultDepth;
	
	/// <summary>
	/// Holds at most one entry per reel symbol, because PlayAnimation reuses the entry whose
	/// _symbol matches.
	/// </summary>
	private List<CameraEntry> _cameras = new List<CameraEntry> ();
	/// <summary>
	/// Shared by reel symbols: two reel symbols with the same value, source and height play the
	/// same animation object.
	/// </summary>
	private List<SymbolEntry> _animations = new List<SymbolEntry> ();
	
	private void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// Linear search that returns -1 when no entry owns the camera; _id changes only when a masked
	/// animation is played, so it can be 0 or a stale mask id.
	/// </summary>
	public int GetOffscreenCameraId(Camera cam)
	{
		for(int i = 0, imax = _cameras.Count; i < imax; ++i)
		{
			CameraEntry cameraEntry = _cameras[i];
			if (cameraEntry._unityCamera == cam)
			{
				return cameraEntry._id;
			}
		}
		return -1;
	}
	
	public void PlayAnimation(SlotReelSymbol reelSymbol, Symbol symbol, AnimationSource source = AnimationSource.Normal, PaylineController.PaylineAnimationState state = null)
	{
		if (_slotMachine == null)
		{
			_slotMachine = SlotMachine.instance;
		}

		// Stackable short symbols clear their tall data, so below they are matched and framed as
		// single-cell symbols.
		if (symbol._stackableShortSymbol)
		{
			reelSymbol._tallSymbolHeight = -1;
			reelSymbol._tallPos = -1;
		}

		CameraEntry cameraEntry = null;
		for(int i = 0, imax = _cameras.Count; i < imax; ++i)
		{
			cameraEntry = _cameras[i];
			if (cameraEntry._symbol == reelSymbol)
			{
				break;
			}
			// Resetting on every miss makes the loop end with null when no entry matches.
			cameraEntry = null;
		}

		if (cameraEntry == null)
		{
			tk2dCamera tk2dCam = Instantiate(_cameraPrefab) as tk2dCamera;
			cameraEntry = new CameraEntry();
			_cameras.Add(cameraEntry);
			cameraEntry._camera = tk2dCam;
			cameraEntry._unityCamera = tk2dCam.GetComponent<Camera>();
            _defaultDepth = cameraEntry._unityCamera.depth;
			cameraEntry._symbol = reelSymbol;
			
			cameraEntry._t = tk2dCam.transform;
			cameraEntry._t.parent = _animationsRoot;

			cameraEntry._camera.ZoomFactor = _zoomFactor;
			++_offScreenCameraId;
		}
		else
		{
			// Cameras hidden by PauseAnimation or ResetForSpin are turned back on here.
			cameraEntry._camera.gameObject.SetActive(true);
		}

		SymbolEntry symbolEntry = null;
		foreach(SymbolEntry entry in _animations)
		{
			if (entry._symbolValue == reelSymbol._symbolValue && entry._source == source)
			{
				// A symbol without a tall height (below 1) takes any cached entry with the same
				// value and source; a tall one needs an exact height, e.g. height 3 won't reuse an
				// entry built for height 2.
				if (reelSymbol._tallSymbolHeight < 1 || entry._tallSymbolHeight == reelSymbol._tallSymbolHeight)
				{
					symbolEntry = entry;
					break;
				}
			}
		}

		if (symbolEntry == null)
		{
			SymbolAnimation anim = null;
			switch (source)
			{
			case AnimationSource.Normal: anim = symbol._symbolAnimation; break;
			case AnimationSource.Expanding: anim = symbol._expandingSymbolAnimation; break;
			}
			
			if (anim == null)
			{
				FC.Debug.LogError("No animation associated with symbol: "+symbol._value);
				return;
			}
			
			// For tall symbols the prefab is picked by height, overriding the source choice;
			// height 2 takes element 1.
			if (reelSymbol._tallSymbolHeight > 0 && symbol._dynamicHeightStaticSymbols != null && symbol._dynamicHeightStaticSymbols.Length > 0)
			{
				anim = symbol._dynamicHeightStaticSymbols[reelSymbol._tallSymbolHeight - 1];
			}
			
			var symbolAnim = Instantiate(anim) as SymbolAnimation;
			symbolAnim._t.parent = _animationsRoot;

			// Inactive children are included, so masked skeletons that start hidden also get the
			// callback.
			SkeletonRenderer[] skeletons = symbolAnim.GetComponentsInChildren<SkeletonRenderer>(true);
			foreach (var skeleton in skeletons)
			{
				if (skeleton.useMaskMaterial)
				{
					skeleton.runOnRenderMaskedObjectCallback = true;
				}
			}

			FrameAnimation fxSymbolFramePrefab = null;
			// The plain frame goes to symbols with no tall position or no tall owner, the tall
			// frame to the rest; Expanding always takes the tall frame, and Hi_Scatter gets none.
			var symbolFramePrefab = reelSymbol._tallPos == -1 || reelSymbol._attachedTallSymbolOwner == null ? _slotMachine._themeConfig._fxSymbolFramePrefab : _slotMachine._themeConfig._fxTallSymbolFramePrefab;
			if (source == AnimationSource.Expanding)
				symbolFramePrefab = _slotMachine._themeConfig._fxTallSymbolFramePrefab;

			if (symbolFramePrefab != null && symbol._value != SymbolValue.Hi_Scatter)
			{
				fxSymbolFramePrefab = Instantiate(symbolFramePrefab) as FrameAnimation;
				fxSymbolFramePrefab.transform.parent = symbolAnim._t;
				fxSymbolFramePrefab.transform.localPosition = new Vector3(0f, 0f, symbolAnim._fxFrameZ);
				fxSymbolFramePrefab.transform.localScale = Vector3.one;

				ColorableObject colorableObject = fxSymbolFramePrefab.GetComponent<ColorableObject>();
				if (colorableObject != null)
				{
					colorableObject._color = _paylineColor;
				}
			}
			
			SymbolPos symbolPos = null;
			// The holder object is created once per slot and kept, and it is rescaled to the reels
			// each time so the animation matches the reel size.
			foreach (SymbolPos symPos in _positions)
			{
				if (!symPos._busy)
				{
					symPos._busy = true;
					symbolPos = symPos;

					if (symPos._reelsHolderT == null)
					{
						var rootObj = new GameObject();
						symPos._reelsHolderT = rootObj.transform;
					}

					symPos._reelsHolderT.parent = _animationsRoot;
					symPos._reelsHolderT.localScale = _slotMachine._uiManagerSlotMachine._reels.localScale;
					symPos._reelsHolderT.localPosition = symPos._pos.localPosition;

					break;
				}
			}
			// With every position busy the new animation is logged and destroyed, and not shown.
			if (symbolPos == null)
			{
				FC.Debug.LogError("Add symbol animation position to list.");
				Destroy(symbolAnim.gameObject);
				return;
			}

			symbolAnim._t.parent = symbolPos._reelsHolderT;
			symbolAnim._t.localPosition = Vector3.zero;
			symbolAnim._t.localScale = Vector3.one;
			symbolAnim.Play(state);
			
			symbolEntry = new SymbolEntry();
			symbolEntry._symbolValue = reelSymbol._symbolValue;
			symbolEntry._animation = symbolAnim;
			symbolEntry._frameAnimation = fxSymbolFramePrefab;
			symbolEntry._source = source;
			
			// Non-tall entries keep height 0, which only matters for tall lookups, since non-tall
			// lookups ignore height.
			if (reelSymbol._tallSymbolHeight > 0)
			{
				symbolEntry._tallSymbolHeight = reelSymbol._tallSymbolHeight;
			}

			_animations.Add(symbolEntry);
		}
		else
		{
			symbolEntry._animation.gameObject.SetActive(true);
			
			// The animation is rewound unless it opts out of rewinding on each pulse and a state
			// is given; then only pulse 0 rewinds and pulse 2, say, keeps playing.
			var shouldRewind = true;
			if(!symbolEntry._animation._rewindOnEachPulse && state != null)
			{
				if(state._pulseNumber == 0) shouldRewind = true;
				else shouldRewind = false;
			}

			if(shouldRewind)
			{
				symbolEntry._animation.Rewind();
				symbolEntry._animation.Play(state);
			}

			if (symbolEntry._frameAnimation != null)
			{
				symbolEntry._frameAnimation.Restart();
			}
		}
		
		// This is to make reel symbol attached to tall expanding symbol (Wizard of Oz slot) appear properly
		if (reelSymbol._attachedTallSymbolOwner != null)
		{
			SlotReelModel reelModel = _slotMachine._model._reels[reelSymbol._reelId];
			int symbolRow = reelSymbol._row + reelSymbol._tallPos;
			// take an account of a case when there's an expanding symbol, e.g. WOW
			int tallSymbolHeight = reelSymbol._tallSymbolHeight > 0 ? reelSymbol._tallSymbolHeight : _slotMachine._themeConfig._tallSymbolHeight;
			// Example with tall height 3: row 1 plus tall position 1 gives row 2, below 3, so the
			// Symbols camera is used; rows beyond the visible count also use it.
			if (symbolRow < tallSymbolHeight || symbolRow > reelModel._numSymbols - SlotReelModel.EXTRA_SYMBOLS_TOP - SlotReelModel.EXTRA_SYMBOLS_BOT)
			{
				symbolEntry._animation._usedCamera = SymbolAnimation.UsedCamera.Symbols;
			}
			else
			{
				symbolEntry._animation._usedCamera = SymbolAnimation.UsedCamera.Reels;
			}
		}
		else
		{
			symbolEntry._animation._usedCamera = SymbolAnimation.UsedCamera.Reels;
		}
		
		if (symbolEntry._animation._mask != null)
		{
			// Lets GetOffscreenCameraId map this camera back to the reel symbol's mask.
			cameraEntry._id = reelSymbol._uniqueMaskId;
		}
		
		cameraEntry._unityCamera.depth = symbolEntry._animation._usedCamera == SymbolAnimation.UsedCamera.Reels ? _REELS_CAMERA_DEPTH + symbol._offscreenCameraDepthOffset : _SYMBOLS_CAMERA_DEPTH + symbol._offscreenCameraDepthOffset;
		
		Vector3 symbolAdd = Vector3.zero;
		Vector3 pos;
		if (reelSymbol._attachedTallSymbolOwner == null)
		{
			pos = new Vector3 (-reelSymbol._t.position.x, -reelSymbol._t.position.y, 0f);
		}
		else
		{
			symbolAdd = new Vector3 (-reelSymbol._attachedTallSymbolOwner._attachedTallSymbol.position.x, -reelSymbol._attachedTallSymbolOwner._attachedTallSymbol.position.y, 0f);
			pos = symbolAdd;
		}
		// This overwrites symbolAdd, so both branches above end up with the same offset.
		symbolAdd = pos;
		// Expanding animations take x from the reel symbol but y from reel 0's middle symbol.
		if (source == AnimationSource.Expanding)
		{
			SlotReelModel reelModel = SlotMachine.instance._model._reels[0];
			SlotReelSymbol middleSymbol = reelModel._view._symbolsFromTopToBottom[reelModel._middleSymbol];
			symbolAdd = new Vector3(-reelSymbol._t.position.x, -middleSymbol._t.position.y, 0f);
		}

		// Example: animation at (10,0,0) and reel symbol at (2,3) put the camera at (8,-3,-1750)
		// plus _camOffset.
		cameraEntry._t.position = symbolEntry._animation.transform.position + new Vector3(0f, 0f, -1750f) + symbolAdd + _camOffset;
	}

	private Color _paylineColor
	{
		get { return _slotMachine._themeConfig._useCustomPaylinesColor ? _slotMachine._themeConfig._customPaylinesColor : Color.white; }
	}
	
	/// <summary>
	/// Only hides the camera; the animation object keeps running and stays cached.
	/// </summary>
	public void PauseAnimation(SlotReelSymbol reelSymbol)
	{
		foreach(CameraEntry entry in _cameras)
		{
			if (entry._symbol == reelSymbol)
			{
				entry._camera.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Frames are stopped and objects hidden but nothing is destroyed, so the next spin reuses
	/// them.
	/// </summary>
	public void ResetForSpin()
	{
		foreach (CameraEntry entry in _cameras)
		{
			if (entry._camera != null && entry._camera.gameObject != null)
				entry._camera.gameObject.SetActive(false);
		}
		foreach (SymbolEntry symbolEntry in _animations)
		{
			if (symbolEntry._frameAnimation != null)
			{
				symbolEntry._frameAnimation.Stop();
			}

			if (symbolEntry._animation != null)
			{
				symbolEntry._animation.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// The next PlayAnimation must instantiate fresh animations; cameras and slot holders are kept.
	/// </summary>
	public void CleanAnimations()
	{
		foreach (SymbolEntry entry in _animations)
		{
			Destroy(entry._animation.gameObject);
		}
		_animations.Clear();

		foreach (var pos in _positions)
		{
			pos._busy = false;
		}
	}
	
	#region Nested Types
	
	[System.Serializable]
	public class CameraEntry
	{
		public tk2dCamera _camera;
		public Camera _unityCamera;
		public Transform _t;
		public SlotReelSymbol _symbol;
		public int _id;
	}
	
	[System.Serializable]
	public class SymbolEntry
	{
		public SymbolValue _symbolValue;
		public SymbolAnimation _animation;
		public FrameAnimation _frameAnimation;
		public AnimationSource _source;
		public int _tallSymbolHeight;
	}

	[System.Serializable]
	public class SymbolPos
	{
		public Transform _pos;
		public Transform _reelsHolderT; public bool _busy;
	}

	public enum AnimationSource
	{
		Normal,
		Expanding
	}

	#endregion
}
