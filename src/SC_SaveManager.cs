/*
 * The saveContainer getter loads the file once and caches it, so every caller edits one shared
 * object in memory, and nothing reaches disk until Save runs.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// The player's save: read as JSON from persistentDataPath on first use, written by Save().
/// </summary>
public static class SC_SaveManager
{
    static SaveContainer _saveContainer;

    static string SavePath => Path.Combine(Application.persistentDataPath, "save.json");

    public static SaveContainer saveContainer
    {
        get
        {
            if (_saveContainer == null)
            {
                // A missing file gives a fresh container with the field defaults below, e.g. level
                // 1 with sounds and vibrations on.
                _saveContainer = File.Exists(SavePath) ? JsonUtility.FromJson<SaveContainer>(File.ReadAllText(SavePath)) : new SaveContainer();
            }
            return _saveContainer;
        }
    }

    public static void Save()
    {
        // Makes sure the folder exists before the write; CreateDirectory does nothing when the
        // folder is already there.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath, JsonUtility.ToJson(saveContainer));
    }

    [System.Serializable]
    public class SaveContainer
    {
        public bool b_gdpr_accepted;
        public bool b_noads;
        public bool b_soundsOn = true;
        public bool b_vibrationsOn = true;
        public string s_date_double_coin = "";
        public string s_ab_group = "";
        public int i_levels = 1;
        public int i_LongJump = 0;
        public int i_coins = 0;
    }
}
