/// <summary>
/// A theme's primary and secondary tag, from the tuning data or the lobby's overrides.
/// </summary>
[System.Serializable]
public class ThemeTagData
{
    public ThemeSelectorTags.TagType _primaryTag;
    public ThemeSelectorTags.TagType _secondaryTag;

    // for the tuning data's deserializer
    public ThemeTagData()
    {
    }

    public ThemeTagData(int primary, int secondary)
    {
        _primaryTag = (ThemeSelectorTags.TagType)primary;
        _secondaryTag = (ThemeSelectorTags.TagType)secondary;
    }
}
