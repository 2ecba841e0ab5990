/*
 * Singleton with static entry points that upload and download base layouts and record hacking
 * outcomes through the server's ProfilePlayer endpoints. The static id fields carry which player's
 * base a scene should watch or test across scene loads, and SetDefault clears both. SaveServer()
 * sends the local player's serialized base from SaveLoad.byteToServer together with its open rooms
 * and description. It routes the outcome to PositionObject and files a complaint if an error panel
 * is dismissed. The remaining coroutines post or fetch data for a given id. On success, the fetch
 * coroutines hand the JSON to FindEnemy and stop WorldRotation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Text;
using System.Security.Cryptography;

public class ProfileBase : MonoBehaviour 
{
    public static ProfileBase instance;
    public static string idEnemy = string.Empty;
    public static string idTestBase = string.Empty;
    public static string idWatchBase = string.Empty;

    public static byte[] cloudData;

    public static int info, crypto;

    /// <summary>
    /// Holds the error text captured just before the error panel opens, so SendDataError can report
    /// it.
    /// </summary>
    string saveError;

    private void Awake()
    {
        instance = this;
    }

    public static void SetDefault ()
    {
        idTestBase = string.Empty;
        idWatchBase = string.Empty;
    } 

    /// <summary>
    /// Hashes the UTF-8 bytes with MD5 and writes each byte as two lowercase hex digits. For
    /// example, 0x0A becomes "0a", so 16 bytes yield exactly 32 characters, and the final PadLeft
    /// changes nothing.
    /// </summary>
    public string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);
        
        // hash bytes
        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);
        
        // Convert the hash bytes to a string (base 16)
        string hashString = "";
        
        for (int i = 0; i < hashBytes.Length; i++)
        {
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }
        
        return hashString.PadLeft(32, '0');
    }

    public static void SaveBase ()
    {
        instance.StartCoroutine(instance.SaveServer());
    }

    public IEnumerator SaveServer()
    {
        // The serialized base is captured when the coroutine starts, before the saveMap check.
        byte[] myByte = SaveLoad.byteToServer;
        WWWForm form = new WWWForm();
        form.AddField("idPlayer", PlayerSave.GetString("PlayerID"));
        form.AddField("Scene", PlayerSave.GetInt("SceneGamePlayer"));
        string rooms = string.Empty;
        // Without a loaded map the coroutine ends before any request is made.
        if (ControlGame.instance.saveMap == null)
            yield break;
        // Each open-room entry's ToString is concatenated without separators.
        for (int i = 0; i < ControlGame.instance.saveMap.openRoom.Length; i++)
            rooms += ControlGame.instance.saveMap.openRoom[i].ToString();
        form.AddField("Room", rooms);
        form.AddField("AboutBase", ControlGame.instance.saveMap.AboutBase());
        form.AddBinaryData("data", myByte);

        WWW hs_post = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/setBase.php?", form);
        yield return hs_post;

        if (hs_post.error != null)
        {
            MyDebug.Log("Error save the base: " + hs_post.error);
            saveError = hs_post.error;
            PositionObject.PanelOk(LocalizationManager.GetWord("ErrorSaveBase"), false, SendDataError, SendDataError, "Ok");
        }
        else
        {
            JsonData jd = JsonMapper.ToObject(hs_post.text);
            // A reply containing a "false" key counts as a failure even when the request itself
            // succeeded.
            if(JsonToValue.Key(jd, "false"))
            {
                saveError = "Return server false";
                PositionObject.PanelOk(LocalizationManager.GetWord("ErrorSaveBase"), false, SendDataError, SendDataError, "Ok");
            }
            else
            {
                // The first successful save marks LoadBaseStart as 1.
                if(PlayerSave.GetInt("LoadBaseStart") == 0)
                    PlayerSave.SetInt("LoadBaseStart", 1, true);
                PositionObject.instance.LoadAnsewerServer();
            }
            MyDebug.Log("Save the base: " + JsonToValue.Key(jd, "true"));
        }
    }

    /// <summary>
    /// Used as both callbacks of the error panel. The complaint request is not awaited before
    /// ServerSaveError is called.
    /// </summary>
    public void SendDataError ()
    {
        WWWForm form = new WWWForm();
        form.AddField("From", PlayerSave.GetString("PlayerID"));
        form.AddField("Theme", "Error save the base");
        form.AddField("Message", saveError);
        WWW _get = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Chat/setComplaint.php?", form);
        PositionObject.instance.ServerSaveError();
    }

    public static void SaveBase(string id)
    {
        instance.StartCoroutine(instance.SaveServer(id));
    }

    /// <summary>
    /// Posts the same byte data for the given id to SceneDebug.hostMain instead of the selected
    /// host, and sends nothing while hostMain is empty.
    /// </summary>
    public IEnumerator SaveServer(string id)
    {
        byte[] myByte = SaveLoad.byteToServer;
        WWWForm form = new WWWForm();
        form.AddField("idPlayer", id);
        form.AddBinaryData("data", myByte);

        if (SceneDebug.hostMain == string.Empty)
            yield break;

        WWW hs_post = new WWW(SceneDebug.hostMain + "/Server/ProfilePlayer/setBaseData.php?", form);
        yield return hs_post;

        if (hs_post.error != null)
        {
            print("There was an error posting the base save: " + hs_post.error);
        }
        else
        {
            print("Save base complete: " + (myByte != null));
        }
    }

    public static void LoadData(string id)
    {
        instance.StartCoroutine(instance._LoadData(id));
    }

    /// <summary>
    /// Both fetch coroutines end identically on success; on error they only log, so FindEnemy
    /// receives nothing.
    /// </summary>
    public IEnumerator _LoadData(string _id)
    {
        WWWForm form = new WWWForm();
        form.AddField("idPlayer", _id);

        WWW hs_blob = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/getBaseData.php?", form);
        yield return hs_blob;

        if (hs_blob.error != null)
        {
            MyDebug.Log("There was an error getting the base data: " + hs_blob.error);
        }
        else
        {
            FindEnemy.instance.SetData(JsonMapper.ToObject(hs_blob.text));
            WorldRotation.instance.Stop();
        }
    }

    public static void LoadListId()
    {
        instance.StartCoroutine(instance._LoadList());
    }

    public IEnumerator _LoadList()
    {
        WWWForm form = new WWWForm();
        form.AddField("idPlayer", PlayerSave.GetString("PlayerID"));

        WWW hs_blob = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/getListEnemy.php?", form);
        yield return hs_blob;

        if (hs_blob.error != null)
        {
            MyDebug.Log("There was an error getting the get list data enemy: " + hs_blob.error);
        }
        else
        {
            FindEnemy.instance.SetData(JsonMapper.ToObject(hs_blob.text));
            WorldRotation.instance.Stop();
        }
    }

    public static void SetAfter(string id, int info, int crypto, int see, string cryptoMy, int myShadow, string infoEncript)
    {
        // Integer values are converted to strings for the form.
        instance.StartCoroutine(instance._SetA(id, info.ToString(), crypto.ToString(), see.ToString(), cryptoMy, myShadow.ToString(), infoEncript));
    }

    /// <summary>
    /// Posts the outcome against the target id, with the local player's id sent as Enemy. The
    /// return to the main menu happens only after a successful request.
    /// </summary>
    public IEnumerator _SetA (string id, string info, string crypto, string see, string cryptoMy, string myShadow, string infoEncript)
    {
        WWWForm form = new WWWForm();
        form.AddField("idPlayer", id);
        form.AddField("Info", info);
        form.AddField("Crypto", crypto);
        form.AddField("See", see);
        form.AddField("Enemy", PlayerSave.GetString("PlayerID"));
        form.AddField("MyCrypto", cryptoMy);
        form.AddField("MyShadow", myShadow);
        form.AddField("InfoEncript", infoEncript);

        WWW hs_post = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/setAfterHacking.php?", form);
        yield return hs_post;

        if (hs_post.error != null)
        {
            MyDebug.Log("There was an error posting the after hacking: " + hs_post.error);
        }
        else
        {
            MyDebug.Log("After hacking record: " + hs_post.text);
            LevelMenu.instance.MainMenu();
        }
    }
}
