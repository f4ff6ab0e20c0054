/// <summary>
/// A theme's tags as set in GameSettings; UILobby keeps the first override per theme.
/// </summary>
[System.Serializable]
public class ThemeTagOverride
{
    public string _theme;
    public ThemeSelectorTags.TagType _primaryTag;
    public ThemeSelectorTags.TagType _secondaryTag;
}
