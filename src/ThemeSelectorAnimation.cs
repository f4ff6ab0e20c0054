using UnityEngine;

/// <summary>
/// An overlay played over a theme card while its machine loads.
/// </summary>
public abstract class ThemeSelectorAnimation : MonoBehaviour
{
    public abstract void PlayAnimation(Transform card);
    public abstract void StopAnimation();
    public abstract void OnMachineLoad();
}
