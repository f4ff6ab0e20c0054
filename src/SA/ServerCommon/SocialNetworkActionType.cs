namespace SA.ServerCommon
{
    /// <summary>
    /// The action_type of a Facebook app request, first letter upper-cased ("send" is Send).
    /// </summary>
    public enum SocialNetworkActionType
    {
        None,
        Send,
        Askfor,
        Turn,
    }
}
