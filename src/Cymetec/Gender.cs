namespace Cymetec
{
    /// <summary>
    /// TrackConnect sends these as "U", "M", "F" and, for any other value, "O".
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female,
        Other
    }
}
