/*
 * Looks up display text by key from a tab-separated resource table loaded on the first call,
 * taking the column for the current language.
 */
using System.Collections.Generic;
using UnityEngine;
using Oblarel.Triangle;

public static class Localization
{
    private static Dictionary<string, string[]> _table;

    public static string Get(string key)
    {
        if (_table == null)
        {
            _table = new Dictionary<string, string[]>();
            // A line: the key, then its text in each language, tab-separated
            foreach (var line in Resources.Load<TextAsset>("Data/Localization").text.Split('\n'))
            {
                var cells = line.TrimEnd('\r').Replace("\\n", "\n").Split('\t');
                if (cells.Length > 1) _table[cells[0]] = cells;
            }
        }
        string[] texts;
        if (!_table.TryGetValue(key, out texts)) return key;
        var column = Preferences.Instance.language + 1;
        // An unknown key comes back as given; an out-of-range language uses cells[1], e.g.
        // language 5 on a three-cell line.
        return column > 0 && column < texts.Length ? texts[column] : texts[1];
    }
}
