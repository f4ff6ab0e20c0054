/// <summary>
/// The social networks a player's account can be linked to.
/// </summary>
public enum SocialNetworkType
{
    Facebook,
}
