/*
 * Top-ten score table kept in PlayerPrefs under RANKING as "score:merges" pairs joined by ';',
 * highest first. Entries parses the stored text on every read. Add inserts before the first
 * strictly lower score, so a tie goes below earlier equal scores: with 90 and 50 stored, a new 50
 * lands at place 2. The list is cut to ten and saved at once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Ranking
{
    private const int Size = 10;

    public static List<KeyValuePair<int, int>> Entries
    {
        get
        {
            return PlayerPrefs.GetString("RANKING").Split(';', System.StringSplitOptions.RemoveEmptyEntries)
                .Select(entry => entry.Split(':'))
                .Select(pair => new KeyValuePair<int, int>(int.Parse(pair[0]), int.Parse(pair[1])))
                .ToList();
        }
    }

    /// <returns>the place of the new entry from 0, or -1 when it is not among the best</returns>
    public static int Add(int score, int mergeCount)
    {
        List<KeyValuePair<int, int>> entries = Entries;
        int place = entries.FindIndex(entry => score > entry.Key);
        if (place < 0)
        {
            place = entries.Count;
        }

        // With ten entries and no lower score, place is 10 and nothing is stored.
        if (place >= Size)
        {
            return -1;
        }

        entries.Insert(place, new KeyValuePair<int, int>(score, mergeCount));
        PlayerPrefs.SetString("RANKING", string.Join(";", entries.Take(Size).Select(entry => entry.Key + ":" + entry.Value)));
        PlayerPrefs.Save();
        return place;
    }
}
