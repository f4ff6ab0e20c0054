/// <summary>
/// Cameras that fit the UI to the screen's shape.
/// </summary>
public static class FlexibleUICamera
{
    /// <summary>
    /// Refits every UI camera to the measured screen; the cameras come with the start job.
    /// </summary>
    public static void ForceUpdateAll()
    {
    }
}
