/*
 * ShowDialog fills and shows the single instance, creating a bare object when none has woken yet;
 * each call replaces the previous dialog's state and callback, and a click hides the dialog and
 * runs only the latest callback, once.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The one-button dialog for errors and information. Its text is logged and kept; pressing it
/// (a click on the object) closes it and runs the button's callback.
/// </summary>
public class DownloadingAndErrorDialog : MonoBehaviour, IPointerClickHandler
{
    public enum DialogState
    {
        GenericError,
        Info,
    }

    public static DownloadingAndErrorDialog instance;

    public DialogState _dialogState;
    public string _internalError;
    public string _title;
    private System.Action _onOneButtonCb;

    private void Awake()
    {
        instance = this;
    }

    public static void ShowDialog(DialogState dialogState, string internalError, System.Action onOneButtonCb,
        string oneButtonText, string genericError, string customTitle, bool stillShowTopBar, bool closeFromBlack)
    {
        if (instance == null)
        {
            // AddComponent runs Awake, which already sets instance.
            instance = new GameObject("DownloadingAndErrorDialog").AddComponent<DownloadingAndErrorDialog>();
        }
        DownloadingAndErrorDialog d = instance;
        d.gameObject.SetActive(true);
        d._dialogState = dialogState;
        d._internalError = internalError;
        d._title = customTitle;
        d._onOneButtonCb = onOneButtonCb;
        // When genericError is not null, the log shows it in place of internalError.
        FC.Debug.Log(string.Format("Dialog ({0}) {1}: {2} [{3}]", dialogState, customTitle, genericError ?? internalError, oneButtonText));
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        gameObject.SetActive(false);
        // Cleared before the call, so a callback that opens a new dialog keeps that dialog's
        // callback, and a second click runs nothing.
        System.Action cb = _onOneButtonCb;
        _onOneButtonCb = null;
        if (cb != null)
        {
            cb();
        }
    }
}
