/*
 * Abstract base for download-progress views: setting progress clamps it to 0..100 and immediately
 * calls SyncView, so subclasses only redraw from the stored value.
 */
using UnityEngine;

public abstract class DownloadAnimationControllerBase : MonoBehaviour
{
    public float progress
    {
        get { return _progress; }
        set
        {
            _progress = Mathf.Clamp(value, 0f, 100f);
            SyncView();
        }
    }
    private float _progress = 0;

    public UITileNew _parentTile { get; set; }

    public abstract void AnimateOnUnlock();
    public abstract void SyncView();
    public abstract void ShowError(string title);
    public abstract void OnHide();
}
