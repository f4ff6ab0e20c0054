/// <summary>
/// Settings the server can change: the store's sku prefix and suffix (empty when none).
/// </summary>
public static class DynamicGameSettings
{
    public static string SkuPrefix = string.Empty;
    public static string SkuSuffix = string.Empty;
}
