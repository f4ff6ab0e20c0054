/*
 * Holds per-machine lobby settings and works out the machine's tag types. Entries in the
 * downloaded tuning data, keyed by _id, are checked first, then the lobby's own overrides, then
 * the serialized defaults. The primary tag consults these overrides only while the application is
 * playing, so the editor shows the serialized value. The secondary tag consults them on every
 * read.
 */
using UnityEngine;

public class SlotMachineLobbyConfig : MonoBehaviour
{
    public string _id;
    public string _name;
    public bool _forceNoJackpot;
    
    [SerializeField] private ThemeSelectorTags.TagType _tagType;
    [SerializeField] private ThemeSelectorTags.TagType _secondaryTagType;

    [SerializeField]
    private bool _download = true;
    
    public bool _Download
    {
        get
        {
            return _download;
        }
        set
        {
            _download = value;
        }
    }
    
    public ThemeSelectorTags.TagType _TagType
    {
        get
        {

            // Outside play mode both override sources are skipped, and the serialized primary tag
            // is returned.
            if (Application.isPlaying)
            {          
                //If tuning data has been downloaded, override using it
                if (TuningDataManager.instance._tuningDataDownloaded)
                {
                    if(TuningDataManager._data._overrideThemeTags != null)
                    {
                        ThemeTagData tagData = null;
                        // TryGetValue leaves tagData null when the id is missing, and the null
                        // check below then moves on to the next source.
                        TuningDataManager._data._overrideThemeTags.TryGetValue(_id, out tagData);
                        if (tagData != null)
                        {
                            return tagData._primaryTag;
                        }
                    }
                }

                // Lobby overrides rank second: they apply only when the tuning data gave no entry
                // for this id.
                if (UILobby.instance._themeTagOverrides != null)
                {
                    ThemeTagData tagData = null;
                    UILobby.instance._themeTagOverrides.TryGetValue(_id, out tagData);
                    if (tagData != null)
                    {
                        return tagData._primaryTag;
                    }
                }
            }
            
            //Otherwise return default
            return _tagType;
        }
    }

    public ThemeSelectorTags.TagType _SecondaryTagType
    {
        get
        {
            //If tuning data has been downloaded, override using it
            if (TuningDataManager.instance._tuningDataDownloaded)
            {
                if (TuningDataManager._data._overrideThemeTags != null)
                {
                    ThemeTagData tagData = null;
                    TuningDataManager._data._overrideThemeTags.TryGetValue(_id, out tagData);
                    if (tagData != null)
                    {
                        return tagData._secondaryTag;
                    }
                }
            }

            if (UILobby.instance._themeTagOverrides != null)
            {
                ThemeTagData tagData = null;
                UILobby.instance._themeTagOverrides.TryGetValue(_id, out tagData);
                if (tagData != null)
                {
                    return tagData._secondaryTag;
                }
            }

            //Otherwise return default
            return _secondaryTagType;
        }
    }



}
