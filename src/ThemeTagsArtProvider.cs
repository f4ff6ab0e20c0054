using System.Collections.Generic;
using UnityEngine;

// holds the art for the tiled lobby theme tags
public class ThemeTagsArtProvider : MonoBehaviour
{
    public ThemeSelectorTags.ThemeSelectorTagArt[] _art;

    // singleton
    public static ThemeTagsArtProvider instance;

    // dictionary for better lookup performance
    Dictionary<ThemeSelectorTags.TagType, ThemeSelectorTags.ThemeSelectorTagArt> _themeArtDict;

    // ---------------------------------------------------------------------------------------------
    void Awake()
    {
        instance = this;

        // build theme tag look-up dictionary
        int len = _art.Length;
        // Every tag type in _art must be unique, since Dictionary.Add throws on a duplicate key
        // and the rest of Awake would not run.
        _themeArtDict = new Dictionary<ThemeSelectorTags.TagType, ThemeSelectorTags.ThemeSelectorTagArt>(len);
        for (int i = 0, iEnd = len; i < iEnd; i++)
        {
            _themeArtDict.Add(_art[i]._tagType, _art[i]);
        }
    }

    // Gets the art for the passed-in tag, or null if none exists
    public ThemeSelectorTags.ThemeSelectorTagArt GetTag(ThemeSelectorTags.TagType tag)
    {
        ThemeSelectorTags.ThemeSelectorTagArt returnValue = null;
        // TryGetValue leaves returnValue null on a miss, so a tag with no art yields null rather
        // than an exception.
        if (_themeArtDict.TryGetValue(tag, out returnValue))
        {
            return returnValue;
        }

        return null;
    }
}
