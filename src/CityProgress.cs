/*
 * Shows level and progress from a merge count: with 10 merges per grade, 23 merges read "Lv 3" and
 * "3/10". ResetProgress does the same as UpdateProgress.
 */
using UnityEngine;
using UnityEngine.UI;

public class CityProgress : MonoBehaviour
{
    [SerializeField]
    private Text gradeText;

    [SerializeField]
    private Text progressText;

    public void ResetProgress(int mergeCount)
    {
        UpdateProgress(mergeCount);
    }

    public void UpdateProgress(int mergeCount)
    {
        gradeText.text = string.Format("Lv {0}", mergeCount / GameData.MergesPerGrade + 1);
        progressText.text = string.Format("{0}/{1}", mergeCount % GameData.MergesPerGrade, GameData.MergesPerGrade);
    }
}
