/*
 * Shows a message and hides it three seconds later. The object is activated before the coroutine
 * starts, since an inactive object can't run one, and a new message stops the pending hide, so
 * each message gets a full three seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HelpMessage : MonoBehaviour
{
    [SerializeField]
    private Text messageText;

    public void ShowMessage(string message)
    {
        messageText.text = message;
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(CoHide());
    }

    private IEnumerator CoHide()
    {
        yield return new WaitForSeconds(3f);
        gameObject.SetActive(false);
    }
}
