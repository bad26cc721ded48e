/*
 * Shows or hides its own GameObject on request.
 */
using UnityEngine;

public class TouchScreen : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
