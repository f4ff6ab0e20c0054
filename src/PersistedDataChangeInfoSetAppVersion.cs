/// <summary>
/// Remembers in the save which app version last loaded it.
/// </summary>
public class PersistedDataChangeInfoSetAppVersion : PersistedDataChangeInfoBase
{
    /// <summary>
    /// The override when one is set, otherwise the app's major version (of AppVersion.BaseVersion,
    /// "major.minor.patch"), goes into clientGameVersion.
    /// </summary>
    public static void Commit(PersistedData data)
    {
        data.clientGameVersion = DataPersister._clientGameVersionOverride != 0
            ? DataPersister._clientGameVersionOverride
            : int.Parse(AppVersion.BaseVersion.Split('.')[0]);
    }
}
