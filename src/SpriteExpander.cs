/*
 * Widens sliced and tiled sprites to the camera's screen width plus 40 units, shifting them left
 * when not centred, and hands a regular sprite to ThemeBackgroundExpander.Expand; runs in edit
 * mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteExpander : MonoBehaviour
{
	public tk2dSlicedSprite _slicedSprite;

	public tk2dTiledSprite _tiledSprite;

	public tk2dSprite _regularSprite;

	public bool _centered;

	public bool _preserveAspectRatio = true;

	private void Start()
	{
		if (_slicedSprite != null)
		{
			Vector2 dimensions = _slicedSprite.dimensions;
			dimensions.x = Mathf.Round(tk2dCamera.Instance.ScreenExtents.width) + 40f;
			_slicedSprite.dimensions = dimensions;
			// Example: screen width 1136 gives width 1176 and x = round((1024 - 1176) / 2) = -76;
			// widths under 1024 keep their position.
			if (!_centered && dimensions.x >= 1024f)
			{
				Vector3 localPosition = _slicedSprite.transform.localPosition;
				localPosition.x = Mathf.Round((1024f - dimensions.x) / 2f);
				_slicedSprite.transform.localPosition = localPosition;
			}
		}
		if (_tiledSprite != null)
		{
			Vector2 dimensions2 = _tiledSprite.dimensions;
			dimensions2.x = Mathf.Round(tk2dCamera.Instance.ScreenExtents.width) + 40f;
			_tiledSprite.dimensions = dimensions2;
			if (!_centered && dimensions2.x >= 1024f)
			{
				Vector3 localPosition2 = _tiledSprite.transform.localPosition;
				localPosition2.x = Mathf.Round((1024f - dimensions2.x) / 2f);
				_tiledSprite.transform.localPosition = localPosition2;
			}
		}
		if (_regularSprite != null)
		{
			ThemeBackgroundExpander.Expand(_regularSprite, _preserveAspectRatio);
		}
	}
}
