using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Keeps PlayerSave's values in the file "PlayerSave.dat" under Application.persistentDataPath.
/// LoadFile reads the file once per save location (the several scene Awakes that call it change
/// nothing after the first), and values set but not yet written stay on top of what it reads; a
/// missing file reads as an empty save (first run).
/// </summary>
public static class PlayerSaveFile
{
    const string fileName = "PlayerSave.dat";
    const string header = "PLSV";
    const int version = 1;

    // The file the values in memory came from; null until the first load.
    static string loadedPath;

    static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, fileName); }
    }

    public static void LoadFile()
    {
        string path = FilePath;
        if (loadedPath == path)
            return;

        Dictionary<string, int> ints;
        Dictionary<string, float> floats;
        Dictionary<string, string> strings;
        Dictionary<string, List<float>> arrays;
        byte[] data = null;
        if (File.Exists(path))
        {
            try
            {
                data = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                MyDebug.LogError("Player save: cannot read " + path + ": " + e.Message);
            }
        }
        if (data == null || !Read(data, out ints, out floats, out strings, out arrays))
        {
            if (data != null)
                MyDebug.LogError("Player save: the file " + path + " is damaged, starting from an empty save");
            ints = new Dictionary<string, int>();
            floats = new Dictionary<string, float>();
            strings = new Dictionary<string, string>();
            arrays = new Dictionary<string, List<float>>();
        }

        // Values set and not yet written (a script's Awake running ahead of the loader) stay on
        // top of the file's values.
        PlayerSave.Replace(ints, floats, strings, arrays, true);
        loadedPath = path;

        // Timers kept in the save go on counting once it is read.
        ServerTimer.Resume();
    }

    public static void SaveFile()
    {
        // The file is read before it is first written, so a save never drops its stored values.
        LoadFile();
        string path = FilePath;
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + ".tmp";
            File.WriteAllBytes(temp, Write());
            File.Move(temp, path, true);
            PlayerSave.Written();
        }
        catch (Exception e)
        {
            MyDebug.LogError("Player save: cannot write " + path + ": " + e.Message);
        }
    }

    /// <summary>
    /// The save file's bytes as they are on disk after writing the current values (cloud upload).
    /// </summary>
    internal static byte[] FileBytes()
    {
        SaveFile();
        return File.Exists(FilePath) ? File.ReadAllBytes(FilePath) : Write();
    }

    /// <summary>
    /// Makes the given save file bytes (a cloud download) the local save, in memory and on disk.
    /// Returns false, changing nothing, when the bytes are not a save file.
    /// </summary>
    internal static bool ReplaceFile(byte[] data)
    {
        Dictionary<string, int> ints;
        Dictionary<string, float> floats;
        Dictionary<string, string> strings;
        Dictionary<string, List<float>> arrays;
        if (data == null || !Read(data, out ints, out floats, out strings, out arrays))
            return false;
        PlayerSave.Replace(ints, floats, strings, arrays, false);
        loadedPath = FilePath;
        SaveFile();
        return true;
    }

    static byte[] Write()
    {
        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter w = new BinaryWriter(stream, Encoding.UTF8))
        {
            w.Write(header);
            w.Write(version);
            w.Write(PlayerSave.Ints.Count);
            foreach (var p in PlayerSave.Ints) { w.Write(p.Key); w.Write(p.Value); }
            w.Write(PlayerSave.Floats.Count);
            foreach (var p in PlayerSave.Floats) { w.Write(p.Key); w.Write(p.Value); }
            w.Write(PlayerSave.Strings.Count);
            foreach (var p in PlayerSave.Strings) { w.Write(p.Key); w.Write(p.Value ?? string.Empty); }
            w.Write(PlayerSave.Arrays.Count);
            foreach (var p in PlayerSave.Arrays)
            {
                w.Write(p.Key);
                w.Write(p.Value.Count);
                foreach (float f in p.Value) w.Write(f);
            }
            w.Flush();
            return stream.ToArray();
        }
    }

    static bool Read(byte[] data, out Dictionary<string, int> ints, out Dictionary<string, float> floats,
        out Dictionary<string, string> strings, out Dictionary<string, List<float>> arrays)
    {
        ints = new Dictionary<string, int>();
        floats = new Dictionary<string, float>();
        strings = new Dictionary<string, string>();
        arrays = new Dictionary<string, List<float>>();
        try
        {
            using (BinaryReader r = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
            {
                if (r.ReadString() != header || r.ReadInt32() != version)
                    return false;
                int n = r.ReadInt32();
                for (int i = 0; i < n; i++) { string k = r.ReadString(); ints[k] = r.ReadInt32(); }
                n = r.ReadInt32();
                for (int i = 0; i < n; i++) { string k = r.ReadString(); floats[k] = r.ReadSingle(); }
                n = r.ReadInt32();
                for (int i = 0; i < n; i++) { string k = r.ReadString(); strings[k] = r.ReadString(); }
                n = r.ReadInt32();
                for (int i = 0; i < n; i++)
                {
                    string k = r.ReadString();
                    int count = r.ReadInt32();
                    if (count < 0 || count > data.Length) return false;
                    List<float> list = new List<float>(count);
                    for (int j = 0; j < count; j++) list.Add(r.ReadSingle());
                    arrays[k] = list;
                }
                return r.BaseStream.Position == r.BaseStream.Length;
            }
        }
        catch (Exception)
        {
            return false;
        }
    }
}
