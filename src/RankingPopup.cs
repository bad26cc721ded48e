/*
 * Lists every stored ranking entry in one text joined by " | ", numbered from 1, with "> " before
 * the entry at index rank; a rank of -1 from Ranking.Add marks none. Closing hides the popup, then
 * calls the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankingPopup : MonoBehaviour
{
    [SerializeField]
    private Text listText;

    private Action onClose;

    public void Show(int rank, Action onClose)
    {
        this.onClose = onClose;

        List<string> lines = new List<string>();
        List<KeyValuePair<int, int>> entries = Ranking.Entries;
        for (int i = 0; i < entries.Count; i++)
        {
            lines.Add(string.Format("{0}{1}. {2} ({3} merges)", i == rank ? "> " : "", i + 1, entries[i].Key, entries[i].Value));
        }

        listText.text = string.Join(" | ", lines);
        gameObject.SetActive(true);
    }

    public void OnClickClose()
    {
        gameObject.SetActive(false);
        onClose();
    }
}
