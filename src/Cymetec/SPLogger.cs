namespace Cymetec
{
    /// <summary>
    /// The platform's log: each line goes to the game's log.
    /// </summary>
    public static class SPLogger
    {
        public static void Log(string msg)
        {
            FC.Debug.Log(msg);
        }
    }
}
