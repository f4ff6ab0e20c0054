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
    public string _genericError;
    public string _title;
    public string _buttonText;
    public bool _stillShowTopBar;
    public bool _closeFromBlack;
    private System.Action _onOneButtonCb;

    private void Awake()
    {
        instance = this;
    }

    public static void ShowDialog(DialogState dialogState,
        string internalError,
        System.Action onOneButtonCb = null,
        string oneButtonText = null,
        string genericError = null,
        string customTitle = null,
        bool stillShowTopBar = false,
        bool closeFromBlack = false)
    {
        if (instance == null)
        {
            instance = new GameObject("DownloadingAndErrorDialog").AddComponent<DownloadingAndErrorDialog>();
        }
        DownloadingAndErrorDialog d = instance;
        d.gameObject.SetActive(true);
        d._dialogState = dialogState;
        d._internalError = internalError;
        d._genericError = genericError;
        d._title = customTitle;
        d._buttonText = oneButtonText;
        d._stillShowTopBar = stillShowTopBar;
        d._closeFromBlack = closeFromBlack;
        d._onOneButtonCb = onOneButtonCb;
        FC.Debug.Log(string.Format("Dialog ({0}) {1}: {2} [{3}]", dialogState, customTitle, genericError ?? internalError, oneButtonText));
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OneButtonPressed();
    }

    public void OneButtonPressed()
    {
        gameObject.SetActive(false);
        System.Action cb = _onOneButtonCb;
        _onOneButtonCb = null;
        if (cb != null)
        {
            cb();
        }
    }
}
