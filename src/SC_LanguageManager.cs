/*
 * GetText turns the JSON table into a dictionary on its first call and answers all later lookups
 * from that dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Texts of the UI by id, read once from the language table Resources/language.
/// </summary>
public static class SC_LanguageManager
{
    public enum Element_UI
    {
        Rankings_1 = 60,
        Rankings_2 = 61,
        Rankings_3 = 62,
        Rankings_Default = 63
    }

    static Dictionary<int, string> texts;

    public static string GetText(int id)
    {
        if (texts == null)
        {
            LanguageTable table = JsonUtility.FromJson<LanguageTable>(Resources.Load<TextAsset>("language").text);
            // Two entries with the same id make ToDictionary throw; texts then stays null, so the
            // next call parses the table again.
            texts = table.texts.ToDictionary(t => t.id, t => t.text);
        }
        // An id that is not in the table throws KeyNotFoundException instead of returning null.
        return texts[id];
    }

    [System.Serializable]
    public class LanguageTable
    {
        public List<Entry> texts;
    }

    [System.Serializable]
    public class Entry
    {
        public int id;
        public string text;
    }
}
