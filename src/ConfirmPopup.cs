using System;
using UnityEngine;
using UnityEngine.UI;
using Alpha;

public class ConfirmPopup : MonoBehaviour
{
    [SerializeField]
    private Text messageText;

    private Action<bool> onClick;

    private Action<bool> onClosed;

    public RectTransform RT { get { return (RectTransform)transform; } }

    public void Show(RectTransform area, string message, Action<bool> onClick, Action<bool> onClosed)
    {
        this.onClick = onClick;
        this.onClosed = onClosed;
        messageText.text = message;
        RT.position = area.GetBounds().center;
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
        onClick(result);
        gameObject.SetActive(false);
        onClosed(result);
    }
}
