/*
 * Settings popup: Show keeps the UI manager and the close callback. Contact goes straight to the
 * manager and leaves the popup open, while restart and close hide it and report RESULT.RESTART or
 * RESULT.CLOSE.
 */
using System;
using UnityEngine;

public class SettingPopup : MonoBehaviour
{
    public enum RESULT
    {
        CLOSE,
        RESTART,
    }

    private IUIManager uiManager;

    private Action<RESULT> onClose;

    public void Show(IUIManager uiManager, Action<RESULT> onClose)
    {
        this.uiManager = uiManager;
        this.onClose = onClose;
        gameObject.SetActive(true);
    }

    public void OnClickContact()
    {
        uiManager.OnClickContact();
    }

    public void OnClickRestart()
    {
        Close(RESULT.RESTART);
    }

    public void OnClickClose()
    {
        Close(RESULT.CLOSE);
    }

    private void Close(RESULT result)
    {
        gameObject.SetActive(false);
        onClose(result);
    }
}
