/*
 * Tracks the highest city grade reached, one grade per GameData.MergesPerGrade merges: 25 merges
 * give grade 2. UpdateCity never lowers it; Save and Load keep it in PlayerPrefs under CITY_GRADE,
 * Load calling onLoad at once, and Clear zeroes it and hides the firework.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Alpha;

public class City : MonoBehaviour
{
    [SerializeField]
    private Image land;

    [SerializeField]
    private GameObject firework;

    public int MaxGrade { get; private set; }

    public Bounds LandBounds { get { return land.rectTransform.GetBounds(); } }

    public void UpdateCity(int mergeCount)
    {
        MaxGrade = Math.Max(MaxGrade, mergeCount / GameData.MergesPerGrade);
    }

    public void Save(bool flush)
    {
        PlayerPrefs.SetInt("CITY_GRADE", MaxGrade);
        if (flush)
        {
            PlayerPrefs.Save();
        }
    }

    public void Load(Action onLoad)
    {
        MaxGrade = PlayerPrefs.GetInt("CITY_GRADE");
        onLoad();
    }

    public void Clear()
    {
        MaxGrade = 0;
        firework.SetActive(false);
    }

    public void StartFirework()
    {
        firework.SetActive(true);
    }
}
