using System;

/// <summary>
/// The keys that unlock machines. OnMachineUnlock is raised with the number of machines unlocked.
/// </summary>
public class KeyManager
{
    public static event Action<int> OnMachineUnlock;
}
