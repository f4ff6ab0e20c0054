using UnityEngine;

/// <summary>
/// The tags shown on a lobby tile, with the tag types and the art kept per type.
/// </summary>
public class ThemeSelectorTags : MonoBehaviour
{
    public enum TagType
    {
        None
    }

    [System.Serializable]
    public class ThemeSelectorTagArt
    {
        public TagType _tagType;
    }
}
