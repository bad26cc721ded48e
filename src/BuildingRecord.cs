/*
 * Add only counts in memory; Save adds each pending count onto the stored total and empties the
 * memory, so counts are kept only once Save runs and reach disk when flush is true or PlayerPrefs
 * is saved elsewhere.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Counts each building type that an upgrade makes, kept in PlayerPrefs ("BUILDING_" + type).
/// </summary>
public static class BuildingRecord
{
    private const string KeyPrefix = "BUILDING_";

    private static readonly Dictionary<Tile.TYPE, int> unsaved = new Dictionary<Tile.TYPE, int>();

    public static void Add(Tile.TYPE type)
    {
        int count;
        unsaved.TryGetValue(type, out count);
        unsaved[type] = count + 1;
    }

    public static void Save(bool flush)
    {
        foreach (KeyValuePair<Tile.TYPE, int> pair in unsaved)
        {
            PlayerPrefs.SetInt(KeyPrefix + pair.Key, PlayerPrefs.GetInt(KeyPrefix + pair.Key) + pair.Value);
        }

        unsaved.Clear();

        if (flush)
        {
            PlayerPrefs.Save();
        }
    }
}
