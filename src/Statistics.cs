/*
 * Play counter read from and written straight to PlayerPrefs under TOTAL_PLAY_COUNT; it reads 0
 * until first set.
 */
using UnityEngine;

public static class Statistics
{
    public static int TotalPlayCount
    {
        get { return PlayerPrefs.GetInt("TOTAL_PLAY_COUNT"); }
        set { PlayerPrefs.SetInt("TOTAL_PLAY_COUNT", value); }
    }
}
