/*
 * Keeps a single dialog that shows a message and an optional cancel button. Its buttons run the
 * stored confirm or cancel callback, and ClosePopup hides the dialog and clears both callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupManager : SingletonDonDestoryMono<PopupManager>
{
    [SerializeField]
    GameObject popupBox;

    [SerializeField]
    GameObject cancelButton;

    [SerializeField]
    Text message;

    public System.Action confirm;
    public System.Action cancel;

    public void PopupOpen(bool isCancel = true, string msg = "" , System.Action confirmAction = null, System.Action cancelAction = null)
    {
        // A request while the box is open is dropped, keeping the current message and callbacks.
        if (popupBox.activeSelf)
            return;

        cancelButton.SetActive(isCancel);
        message.text = msg;
        // A null action keeps whatever callback is already stored.
        if (confirmAction != null)
            confirm = confirmAction;
        if (cancelAction != null)
            cancel = cancelAction;
        popupBox.SetActive(true);
    }

    public void ConfirmButton()
    {
        if (confirm != null)
        {
            confirm();
        }
    }

    public void CancelButton()
    {
        if (cancel != null)
        {
            cancel();
        }
    }

    public void ClosePopup()
    {
        popupBox.SetActive(false);
        confirm = null;
        cancel = null;
    }
}
