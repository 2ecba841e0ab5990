using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using LitJson;

/// <summary>
/// Timers that run on the server's clock: the base shield, the info transcript and the black
/// market delivery. Set stores when a timer ends (server time, in the player save, so it survives a
/// restart); a hidden object kept across scenes then reports the time left every second to the
/// screen that waits for it (Shield.SetTime, TranscriptInfo.GetMinutes/SetTimer,
/// BlackMarcket.GetMinutes/GetTime) and calls its Finish when the time is up. A timer whose screen
/// is not loaded waits until it is. The clock is taken from getUTC.php and runs on with the frames.
/// </summary>
public class ServerTimer : MonoBehaviour
{
    public enum Type { Shield, TranscriptInfo, BlackMarcket }

    static ServerTimer instance;

    // Server time in seconds; below 0 until the server has answered.
    double clock = -1;
    bool asking;
    float nextPoll;
    float nextSync;

    const float pollEvery = 1f;
    const float syncEvery = 60f;

    static ServerTimer Runner
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("ServerTimer");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<ServerTimer>();
            }
            return instance;
        }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }
        instance = this;
    }

    /// <summary>
    /// Starts a timer of the given minutes for the player: the transcript (which also stores its
    /// length as "InfoMonuteToEnd") or a black market delivery.
    /// </summary>
    public static void Set(string playerId, int minutes, Type type)
    {
        Runner.StartCoroutine(Runner._Set(playerId, minutes, type, 0, true));
    }

    /// <summary>
    /// Starts a shield of time minutes. currentShield 1 means a shield is on and the new time is
    /// added to it. ownShield false puts the shield on another player (the base just attacked).
    /// Either shield's end time is stored on the server under its player.
    /// </summary>
    public static void Set(string playerId, string time, Type type, int currentShield, bool ownShield)
    {
        float minutes;
        if (!float.TryParse(time, NumberStyles.Float, CultureInfo.InvariantCulture, out minutes) || minutes <= 0)
        {
            MyDebug.LogError("Server timer: bad time \"" + time + "\" for " + type);
            if (ownShield && type == Type.Shield && Shield.instance != null)
                Shield.instance.SetFinish(false);
            return;
        }
        Runner.StartCoroutine(Runner._Set(playerId, minutes, type, currentShield, ownShield));
    }

    /// <summary>
    /// Called when the save is read: pending timers need the runner.
    /// </summary>
    internal static void Resume()
    {
        if (instance == null && (End(Type.Shield) > 0 || End(Type.TranscriptInfo) > 0 || End(Type.BlackMarcket) > 0))
        {
            Runner.nextPoll = 0;
        }
    }

    static string Key(Type type)
    {
        return "TimeEnd" + type;
    }

    static double End(Type type)
    {
        double end;
        return double.TryParse(PlayerSave.GetString(Key(type)), NumberStyles.Float, CultureInfo.InvariantCulture, out end) ? end : 0;
    }

    IEnumerator _Set(string playerId, float minutes, Type type, int currentShield, bool own)
    {
        // Like a server round trip, the answer comes after the caller has shown its wait panel.
        yield return null;
        if (clock < 0)
            yield return StartCoroutine(SyncClock());

        if (!own)
        {
            double endEnemy = clock + minutes * 60d;
            MyDebug.Log("Shield for " + playerId + " until " + endEnemy);
            WWW hs_post = SendShield(playerId, endEnemy);
            yield return hs_post;
            if (hs_post.error != null)
                MyDebug.Log("There was an error setting the shield of " + playerId + ": " + hs_post.error);
            if (UIMenu.instance != null)
                UIMenu.OkPanelClose();
            yield break;
        }

        double start = clock;
        // A bought shield on top of a running one lengthens it.
        if (type == Type.Shield && currentShield == 1 && End(type) > start)
            start = End(type);
        double end = start + minutes * 60d;
        if (type == Type.Shield)
            SendShield(playerId, end);

        PlayerSave.SetString(Key(type), end.ToString("R", CultureInfo.InvariantCulture));
        if (type == Type.TranscriptInfo)
            PlayerSave.SetFloat("InfoMonuteToEnd", minutes);
        PlayerSaveFile.SaveFile();
        MyDebug.Log("Server timer " + type + ": " + minutes + " min");

        // The screen that started the timer learns that it runs.
        if (type == Type.Shield && Shield.instance != null)
            Shield.instance.SetFinish(true);
        if (type == Type.TranscriptInfo && TranscriptInfo.instance != null)
            TranscriptInfo.instance.LoadImg(false);

        nextPoll = 0;
    }

    // The shield's end goes to the server as the player's "Shield" value.
    static WWW SendShield(string playerId, double end)
    {
        WWWForm form = new WWWForm();
        form.AddField("idPlayer", playerId);
        form.AddField("Data", "Shield," + end.ToString("F0", CultureInfo.InvariantCulture) + ";");
        return new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/setValue.php?", form);
    }

    IEnumerator SyncClock()
    {
        if (asking)
        {
            while (asking) yield return null;
            yield break;
        }
        asking = true;
        WWW get = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ServerTime/getUTC.php");
        yield return get;

        double server = -1;
        if (get.error == null)
        {
            try
            {
                server = double.Parse(JsonMapper.ToObject(get.text)["date"].ToString(), CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                MyDebug.Log("Server timer: bad server time: " + e.Message);
            }
        }
        else
        {
            MyDebug.Log("Server timer: no server time: " + get.error);
        }
        // Without an answer the device clock stands in until the next sync.
        if (server < 0)
            server = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        // The clock never runs back: frames may have counted past a late answer.
        clock = Math.Max(clock, server);
        nextSync = syncEvery;
        asking = false;
    }

    void Update()
    {
        if (clock >= 0)
            clock += Time.deltaTime;

        nextSync -= Time.deltaTime;
        if ((clock < 0 || nextSync <= 0) && !asking)
            StartCoroutine(SyncClock());
        if (clock < 0)
            return;

        nextPoll -= Time.deltaTime;
        if (nextPoll > 0)
            return;
        nextPoll = pollEvery;

        Poll(Type.Shield);
        Poll(Type.TranscriptInfo);
        Poll(Type.BlackMarcket);
    }

    void Poll(Type type)
    {
        double end = End(type);
        if (end <= 0)
        {
            if (type == Type.TranscriptInfo && TranscriptInfo.instance != null)
                TranscriptInfo.instance.SetDefaultFilled();
            return;
        }

        // A transcript or delivery finished another way (paid with gold) drops its timer.
        if ((type == Type.TranscriptInfo && PlayerSave.GetInt("BufferInfo") == 0) ||
            (type == Type.BlackMarcket && PlayerSave.GetInt("ShippingUpdate") == -1))
        {
            Clear(type);
            return;
        }

        double left = end - clock;
        if (left > 0)
        {
            float minutes = (float)(left / 60d);
            string text = UtcToTime.Seconds((int)Math.Ceiling(left), true);
            if (type == Type.Shield && Shield.instance != null)
                Shield.instance.SetTime(text, true);
            if (type == Type.TranscriptInfo && TranscriptInfo.instance != null)
            {
                TranscriptInfo.instance.GetMinutes(minutes);
                TranscriptInfo.instance.SetTimer(text);
            }
            if (type == Type.BlackMarcket && BlackMarcket.instance != null)
            {
                BlackMarcket.instance.GetMinutes(minutes);
                BlackMarcket.instance.GetTime(text);
            }
            return;
        }

        // Time is up: the waiting screen finishes it once it is loaded.
        if (type == Type.Shield && Shield.instance != null)
        {
            Clear(type);
            Shield.instance.Finish();
        }
        if (type == Type.TranscriptInfo && TranscriptInfo.instance != null)
        {
            Clear(type);
            TranscriptInfo.instance.GetMinutes(0);
            TranscriptInfo.instance.Finish(false);
        }
        if (type == Type.BlackMarcket && BlackMarcket.instance != null)
        {
            Clear(type);
            BlackMarcket.instance.GetMinutes(0);
            BlackMarcket.instance.Finish();
        }
    }

    static void Clear(Type type)
    {
        PlayerSave.SetString(Key(type), string.Empty);
        PlayerSaveFile.SaveFile();
    }
}
