/*
 * Scales a tk2d sprite up so its width matches the camera's screen width.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ThemeBackgroundExpander
{
	private static HashSet<tk2dSprite> _processedSprites = new HashSet<tk2dSprite>();

	public static void Expand(tk2dSprite sprite, bool preserveAspectRatio = true)
	{
		// The static set is never cleared, so each sprite is scaled at most once.
		if (!_processedSprites.Contains(sprite))
		{
			_processedSprites.Add(sprite);
			Bounds bounds = sprite.GetCurrentSpriteDef().GetBounds();
			float width = tk2dCamera.Instance.ScreenExtents.width;
			if (width > bounds.size.x)
			{
				// E.g. screen 1136 over bounds 1024 gives x scale about 1.11; y matches only when
				// preserving aspect ratio.
				float num = width / bounds.size.x;
				float num2 = 1f;
				if (preserveAspectRatio)
				{
					num2 = num;
				}
				sprite.scale = new Vector3(num, num2, 1f);
			}
		}
	}
}
