/*
 * Yes/no popup that sets its message, centres itself on the world bounds of the given area, and on
 * close calls onClick and then onClosed with the same answer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Alpha;

public class ConfirmPopup : CommonPopup
{
    [SerializeField]
    private Text messageText;

    public RectTransform RT { get { return (RectTransform)transform; } }

    public void Show(RectTransform area, string message, Action<bool> onClick, Action<bool> onClosed)
    {
        messageText.text = message;
        RT.position = area.GetBounds().center;
        Show((result) =>
        {
            onClick(result);
            onClosed(result);
        });
    }
}
