using System;

/// <summary>
/// A save layout DataPersister can load: it names its owner (guid), describes itself for the log
/// and builds the text its hash is taken over.
/// </summary>
[Serializable]
public abstract class PersistedDataSaveFile : ValidatingMessage
{
    public abstract string GetGuid();
    public abstract string GetSaveInfo();
    public abstract override string GetHashMessage();
}
