/*
 * Base yes/no popup: Show keeps the callback and activates the object; either button hides it,
 * then calls the callback with true or false.
 */
using System;
using UnityEngine;

public class CommonPopup : MonoBehaviour
{
    private Action<bool> onClose;

    public void Show(Action<bool> onClose)
    {
        this.onClose = onClose;
        gameObject.SetActive(true);
    }

    public void OnClickYes()
    {
        Close(true);
    }

    public void OnClickNo()
    {
        Close(false);
    }

    private void Close(bool result)
    {
        gameObject.SetActive(false);
        onClose(result);
    }
}
