/// <summary>
/// A sound effect, as a theme config or the global audio set names it.
/// </summary>
[System.Serializable]
public class FCSoundClip
{
}
