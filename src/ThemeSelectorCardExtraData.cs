/*
 * Per-card art, text and border colour that ClassicLoadingAnimation.SetView reads to fill its
 * overlay; the two rotated flags mark icons that are shown turned -90 degrees.
 */
using UnityEngine;

public class ThemeSelectorCardExtraData : MonoBehaviour
{
    public Sprite _title;
    public Sprite _icon;
    public bool _iconRotatedInAtlas;
    public string _description;
    public Sprite _icon2;
    public bool _icon2RotatedInAtlas;
    public string _description2;

    public Color _borderColor;
    public Sprite _bgCorner;
    public Sprite _bgFade;
    public Sprite _bg;    
}
