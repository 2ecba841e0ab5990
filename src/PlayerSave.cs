using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's local save, used the way PlayerPrefs is: int, float, string and float-list values
/// by key, kept in memory and written to disk by PlayerSaveFile. A missing key reads 0, 0f, an
/// empty string or an empty list. The optional flag never picks another store; it only adds a side
/// effect: on Set it writes the file at once, on Get it makes sure the file has been read first.
/// </summary>
public static class PlayerSave
{
    static Dictionary<string, int> ints = new Dictionary<string, int>();
    static Dictionary<string, float> floats = new Dictionary<string, float>();
    static Dictionary<string, string> strings = new Dictionary<string, string>();
    static Dictionary<string, List<float>> arrays = new Dictionary<string, List<float>>();
    // Keys set since the file was last written, by map: "i:", "f:", "s:" or "a:" and the key.
    static HashSet<string> changed = new HashSet<string>();

    public static int GetInt(string key, bool loadFile = false)
    {
        if (loadFile) PlayerSaveFile.LoadFile();
        int value;
        return ints.TryGetValue(key, out value) ? value : 0;
    }

    public static float GetFloat(string key, bool loadFile = false)
    {
        if (loadFile) PlayerSaveFile.LoadFile();
        float value;
        return floats.TryGetValue(key, out value) ? value : 0f;
    }

    public static string GetString(string key, bool loadFile = false)
    {
        if (loadFile) PlayerSaveFile.LoadFile();
        string value;
        return strings.TryGetValue(key, out value) ? value : string.Empty;
    }

    public static void SetInt(string key, int value, bool save = false)
    {
        ints[key] = value;
        changed.Add("i:" + key);
        if (save) PlayerSaveFile.SaveFile();
    }

    public static void SetFloat(string key, float value, bool save = false)
    {
        floats[key] = value;
        changed.Add("f:" + key);
        if (save) PlayerSaveFile.SaveFile();
    }

    public static void SetString(string key, string value, bool save = false)
    {
        strings[key] = value ?? string.Empty;
        changed.Add("s:" + key);
        if (save) PlayerSaveFile.SaveFile();
    }

    /// <summary>
    /// Returns a copy, so the caller may change the list without touching the saved one.
    /// </summary>
    public static List<float> GetArrayFloat(string key)
    {
        List<float> value;
        return arrays.TryGetValue(key, out value) ? new List<float>(value) : new List<float>();
    }

    public static void SetArrayFloat(string key, List<float> value)
    {
        arrays[key] = value == null ? new List<float>() : new List<float>(value);
        changed.Add("a:" + key);
    }

    /// <summary>
    /// A position is kept as the float list x, y, z; a missing key reads Vector3.zero.
    /// </summary>
    public static Vector3 GetPosition(string key)
    {
        List<float> value;
        if (!arrays.TryGetValue(key, out value) || value.Count < 3)
            return Vector3.zero;
        return new Vector3(value[0], value[1], value[2]);
    }

    /// <summary>
    /// Written by SaveLoadMenu.SaveBase for "PosControlConsole", the point the menu camera starts at.
    /// </summary>
    public static void SetPosition(string key, Vector3 value)
    {
        arrays[key] = new List<float> { value.x, value.y, value.z };
        changed.Add("a:" + key);
    }

    /// <summary>
    /// Writes the local save now, as PlayerPrefs.Save does.
    /// </summary>
    public static void Save()
    {
        PlayerSaveFile.SaveFile();
    }

    // The maps are read and replaced only by PlayerSaveFile.
    internal static Dictionary<string, int> Ints { get { return ints; } }
    internal static Dictionary<string, float> Floats { get { return floats; } }
    internal static Dictionary<string, string> Strings { get { return strings; } }
    internal static Dictionary<string, List<float>> Arrays { get { return arrays; } }

    /// <summary>
    /// Takes the values read from a file. With keepChanged, values set since the last write stay
    /// on top of the file's, so reading the file never loses them.
    /// </summary>
    internal static void Replace(Dictionary<string, int> i, Dictionary<string, float> f, Dictionary<string, string> s, Dictionary<string, List<float>> a, bool keepChanged)
    {
        if (keepChanged)
        {
            foreach (string c in changed)
            {
                string key = c.Substring(2);
                switch (c[0])
                {
                    case 'i': if (ints.ContainsKey(key)) i[key] = ints[key]; break;
                    case 'f': if (floats.ContainsKey(key)) f[key] = floats[key]; break;
                    case 's': if (strings.ContainsKey(key)) s[key] = strings[key]; break;
                    case 'a': if (arrays.ContainsKey(key)) a[key] = arrays[key]; break;
                }
            }
        }
        else
        {
            changed.Clear();
        }
        ints = i;
        floats = f;
        strings = s;
        arrays = a;
    }

    /// <summary>
    /// Called once the values are on disk.
    /// </summary>
    internal static void Written()
    {
        changed.Clear();
    }
}
