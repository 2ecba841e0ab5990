using System.IO;
using UnityEngine;

/// <summary>
/// The player's own base in the menu and the base editor. SaveBase packs the current base
/// (SaveLoad), keeps it in the local file "Base.dat" under Application.persistentDataPath and as
/// the server copy, records where the control console stands for the menu camera, and uploads it
/// with ProfileBase (to the debug server for the base being debugged). LoadBase rebuilds the base
/// from the local file; with no file yet the scene's base stays as it is.
/// </summary>
public static class SaveLoadMenu
{
    const string fileName = "Base.dat";

    static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, fileName); }
    }

    public static void SaveBase()
    {
        byte[] data = SaveLoad.Pack();
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllBytes(FilePath, data);
        }
        catch (System.Exception e)
        {
            MyDebug.LogError("Save base: cannot write " + FilePath + ": " + e.Message);
        }

        SaveLoad.byteToServer = data;
        // Later loads of the own base from the server copy (LoadBaseStart 1) get this layout.
        ProfileBase.cloudData = data;

        if (ControlGame.instance.controlConsole != null)
            PlayerSave.SetPosition("PosControlConsole", ControlGame.instance.controlConsole.transform.position);

        MyDebug.Log("Save base: " + data.Length + " bytes");

        if (ProfileBase.instance != null)
        {
            if (LoadGame.debug)
                ProfileBase.SaveBase(ProfileBase.idEnemy);
            else
                ProfileBase.SaveBase();
        }
    }

    public static void LoadBase()
    {
        if (!File.Exists(FilePath))
        {
            MyDebug.Log("Load base: no local base file yet");
            return;
        }
        byte[] data;
        try
        {
            data = File.ReadAllBytes(FilePath);
        }
        catch (System.Exception e)
        {
            MyDebug.LogError("Load base: cannot read " + FilePath + ": " + e.Message);
            return;
        }
        SaveLoad.LoadBase(data);
    }
}
