using UnityEngine;

/// <summary>
/// The tags shown on a lobby tile (a primary and a secondary one), with the tag types and the art
/// kept per type by ThemeTagsArtProvider.
/// </summary>
public class ThemeSelectorTags : MonoBehaviour
{
    public enum TagType
    {
        None,
        New,
        Hot,
        Jackpot
    }

    [System.Serializable]
    public class ThemeSelectorTagArt
    {
        public TagType _tagType;
        public Sprite _sprite;
    }

    public SpriteRenderer _primary;
    public SpriteRenderer _secondary;

    /// <summary>
    /// Shows each tag's art; a tag without art (None) is hidden.
    /// </summary>
    public void SetTags(TagType primary, TagType secondary)
    {
        Show(_primary, primary);
        Show(_secondary, secondary);
    }

    private static void Show(SpriteRenderer renderer, TagType tag)
    {
        ThemeSelectorTagArt art = ThemeTagsArtProvider.instance != null ? ThemeTagsArtProvider.instance.GetTag(tag) : null;
        renderer.sprite = art != null ? art._sprite : null;
        renderer.gameObject.SetActive(art != null);
    }
}
