/*
 * Singleton MonoBehaviour that exchanges the player's profile and progress data with PHP endpoints
 * on the selected host. Each request is a WWWForm POST, and most run as coroutines on the
 * instance. Every static entry point goes through `instance`, which Awake assigns, so none may be
 * called before this component has awoken. On Start it loads the whole player record once and
 * hands it to the gold, crypto, ban, info, quest, energy, league, mining and editor systems. Info
 * is shared by that start-up load and by the SetInfo reply: it writes the server's info counters
 * locally and then tells TranscriptInfo which path finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NetworkAsync.Alliance;
using LitJson;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace NetworkAsync.Profile
{
    public class ProfilePlayer : MonoBehaviour
    {
        public static ProfilePlayer instance = null;
        /// <summary>
        /// Once the failure branch of _SetI sets this, later failures there skip the error panel.
        /// Nothing in this file resets it.
        /// </summary>
        public static bool errorInfo;
        /// <summary>
        /// Only Profile drives the UI in GetM. A Statistic request still reaches the server, but
        /// its reply is not used.
        /// </summary>
        public enum Type : int {Profile, Statistic};
        /// <summary>
        /// A GameObject holding a GetData, reused by every Set call that has no id. _Set creates it
        /// on the first such call, and it keeps the table name of that first call.
        /// </summary>
        public GameObject setValue;
        /// <summary>
        /// The last parsed getAllData reply, kept after _GetAllData has distributed it.
        /// </summary>
        JsonData allData;
        public static string namePlayer;

        void Awake ()
        {
            instance = this;
        }
        void Start()
        {
            GetAllData();
        }

        #region Profile
        public static void GetMore(string _id, Type _type)
        {
            instance.StartCoroutine(instance.GetM(_id, _type));
        }
        /// <summary>
        /// For Profile, the panel switches to its loading image, the parsed reply goes to
        /// ProfilePlayerUI.Profile, and the panel reopens afterwards. On a request error it reopens
        /// with the previous player's values still filled in.
        /// </summary>
        IEnumerator GetM(string _id, Type _type)
        {
            if(_type == Type.Profile)
                ProfilePlayerUI.instance.Panel(false);

            WWWForm form = new WWWForm();
            form.AddField("idPlayer", _id);

            // Host URL is typeHost + hosts[valueHost] + path. The trailing "?" carries no query,
            // because all values travel in the form body.
            WWW get_data = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/getProfile.php?", form);
            // Suspends the coroutine until the download completes, successfully or with an error.
            yield return get_data;

            if (get_data.error != null)
            {
                MyDebug.Log("There was an error getting the profile player: " + get_data.error);
            }
            else
            {
                if(_type == Type.Profile)
                    ProfilePlayerUI.instance.Profile(JsonMapper.ToObject(get_data.text));
            }

            if(_type == Type.Profile)
                ProfilePlayerUI.instance.Panel(true);
        }
        #endregion

        public static void SetPurchase(string sum, string idPurchase, string nameDiscount = "")
        {
            instance.StartCoroutine(instance._SetPurchase(sum, idPurchase, nameDiscount));
        }

        /// <summary>
        /// The local FullPurchase total is raised as soon as the request is created, independent of
        /// the server's reply. For example, a stored 10 plus sum "5" gives 15.
        /// </summary>
        public IEnumerator _SetPurchase(string sum, string idPurchase, string nameDiscount)
        {
            string getURL = "/Server/ProfilePlayer/Stat/setPurchase.php?";
            WWWForm form = new WWWForm();
            form.AddField("idPlayer", PlayerSave.GetString("PlayerID"));
            form.AddField("Sum", sum);
            form.AddField("idPurchase", idPurchase);
            form.AddField("nameDiscount", nameDiscount);

            WWW get_id = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + getURL, form);
            PlayerSave.SetFloat("FullPurchase", PlayerSave.GetFloat("FullPurchase", false) + float.Parse(sum));
            yield return get_id;

            // The reply is only logged; no other code here reads it.
            MyDebug.Log("Set purchase server: " + get_id.text);
        }

        public static void SetBan()
        {
            WWWForm form = new WWWForm();
            form.AddField("idPlayer", PlayerSave.GetString("PlayerID"));
            // The request is started but not awaited, and its reply is never read.
            WWW get_id = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/setBan.php?", form);
        }

        public static void Set(string nameTable, string value, string id = "")
        {
            instance._Set(nameTable, value, id);
        }

        /// <summary>
        /// With an id, each call creates a fresh GameObject named after the table. Without an id,
        /// all calls share the single setValue object.
        /// </summary>
        public void _Set(string nameTable, string value, string _id)
        {
            if(_id != string.Empty)
                new GameObject(nameTable).AddComponent<GetData>().Set(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/setValue.php?", nameTable, value, _id, this);
            else if(setValue == null)
            {
                setValue = new GameObject(nameTable);
                setValue.AddComponent<GetData>().Set(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/setValue.php?", nameTable, value, _id, this);
            }
            else
            {
                setValue.GetComponent<GetData>().Set(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/setValue.php?", nameTable, value, _id, this);
            }
        }

        public static void SetLockedInfo(object info, object dataFlash)
        {
            instance.StartCoroutine(instance._SetLockedInfo(info, dataFlash));
        }

        /// <summary>
        /// The info and dataFlash arguments are sent through ToString. On success, the reply's
        /// info_locked and info replace the local values, and then LockedInfo finishes. On a
        /// request error it returns early, and SetFinishLocked is not called.
        /// </summary>
        public IEnumerator _SetLockedInfo(object info, object dataFlash)
        {
            WWWForm form = new WWWForm();
            form.AddField("idPlayer", PlayerSave.GetString("PlayerID"));
            form.AddField("Info", info.ToString());
            form.AddField("Data", dataFlash.ToString());

            WWW get_data = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/setLocked.php?", form);
            yield return get_data;

            if (get_data.error != null)
            {
                MyDebug.Log("There was an error set locked info: " + get_data.error);
                yield break;
            }

            JsonData jd = JsonMapper.ToObject(get_data.text);
            // A missing key or a non-numeric value throws here, which also skips SetFinishLocked.
            EncriptValue.SetDouble("InfoLocked", double.Parse(jd["info_locked"].ToString()));
            EncriptValue.SetDouble("Info", double.Parse(jd["info"].ToString()));

            LockedInfo.instance.SetFinishLocked();
        }
        public static void SetLevelCard (string array)
        {
            instance.StartCoroutine(instance._SetLevelCard(array));
        }
        
        /// <summary>
        /// Posts the array string as it is; only a request error is acted on, by logging.
        /// </summary>
        public IEnumerator _SetLevelCard(string _array)
        {
            WWWForm form = new WWWForm();
            form.AddField("idPlayer", PlayerSave.GetString("PlayerID"));
            form.AddField("Array", _array);

            WWW get_data = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/Stat/setLevelCard.php?", form);
            yield return get_data;

            if (get_data.error != null)
            {
                MyDebug.Log("There was an error set data level card: " + get_data.error);
            }
        }

        #region All Data
        public static void GetAllData()
        {
            instance.StartCoroutine(instance._GetAllData());
        }

        public IEnumerator _GetAllData()
        {
            // Nothing is fetched in the Tutorial scene, so none of the systems below receive
            // server data there.
            if(SceneManager.GetActiveScene().name == "Tutorial")
                yield break;
            
            WWWForm form = new WWWForm();
            form.AddField("idPlayer", PlayerSave.GetString("PlayerID"));

            WWW get = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/getAllData.php?", form);
            yield return get;

            if (get.error != null)
            {
                MyDebug.Log("There was an error getting the all data player: " + get.error);
            }
            else
            {
                allData = JsonMapper.ToObject(get.text);
                EncriptValue.SetInt("Gold", int.Parse(allData["gold"].ToString()));
                UIMenu.GetGold();

                // While LevelMenu.afterGame is set, the local Crypto value is kept and only its
                // display is refreshed. Info reads the same flag below.
                if(!LevelMenu.afterGame)
                    EncriptValue.SetInt("Crypto", int.Parse(allData["crypto"].ToString()));
                UIMenu.GetCrypto ();

                BanController.RemoveBan(int.Parse(allData["ban"].ToString()));

                Info(true, allData, false);

                // Must stay after the Info call, which still checks afterGame to decide whether to
                // overwrite InfoEncripted.
                LevelMenu.afterGame = false;

                // invite_alliance is read only when a local InvateAllianceID is stored.
                if(PlayerSave.GetString("InvateAllianceID") != string.Empty)
                    AllianceControll.instance.GetInvateAlliance(allData["invite_alliance"].ToString());

                DailyQuest.instance._Start(allData["day_year"].ToString());

                // Server UTC time is handed to Energy only while energy is below the maximum; the
                // display is refreshed in both cases.
                if(PlayerSave.GetInt("Energy") < PlayerSave.GetInt("MaxEnergy"))
                    Energy.instance.Get(allData["utc_time"].ToString());
                UIMenu.GetEnergy();

                ListAttack.instance._Start(allData);
                Statistic.instance.Profile(allData);
                Settings.instance.SetName(allData["name"].ToString());
                PlayerSave.SetString("NetworkTimeLeague", allData["time_league"].ToString());
                MiningCrypto.instance._StartMenu(allData);
                // These static jd fields are set before the _Start calls that follow.
                Purhaser.jd = allData;
                League.LeagueUI.jd = allData;
                League.LeagueUI.instance._Start();
                BaseEditor.instance._Start(allData);
                LvlManager.instance._Start();
            }
        }
        #endregion

        #region Info
        /// <summary>
        /// The _start argument separates the start-up load (true) from the SetInfo reply (false).
        /// goldSet is only passed on to FinishUpdateServer.
        /// </summary>
        private void Info(bool _start, JsonData data, bool goldSet)
        {
            int infoBufferGet = PlayerSave.GetInt("BufferInfo");

            // A pending local InfoEncripted is pushed to the server and mirrored into
            // EncriptValue. It is then zeroed and saved so it is not sent twice. Otherwise the
            // server value is taken, unless the player is returning from a game.
            if(PlayerSave.GetInt("InfoEncripted") > 0)
            {
                Set("InfoEncript", PlayerSave.GetInt("InfoEncripted").ToString());
                EncriptValue.SetDouble("InfoEncripted", PlayerSave.GetInt("InfoEncripted"));
                PlayerSave.SetInt("InfoEncripted", 0);
                PlayerSave.Save();
            }
            else if(!LevelMenu.afterGame)
                EncriptValue.SetDouble("InfoEncripted", double.Parse(data["info_encript"].ToString()));

            if(infoBufferGet > 0 && int.Parse(data["info_trans"].ToString()) == 0)
            {
                MyDebug.Log("Finish from get server");
                TranscriptInfo.instance.SetStatInfo(infoBufferGet);
            }
            EncriptValue.SetDouble("Info", double.Parse(data["info"].ToString()));
            PlayerSave.SetInt("BufferInfo", int.Parse(data["info_trans"].ToString()));
            EncriptValue.SetDouble("InfoLocked", double.Parse(data["info_locked"].ToString()));
            PlayerSaveFile.SaveFile();
            // The start-up path reports info_stole and the finished flag. The SetInfo path reports
            // completion instead, and both then refresh through the parameterless GetInfo.
            if(_start)
                TranscriptInfo.instance.GetInfo(int.Parse(data["info_stole"].ToString()), infoBufferGet > 0 && int.Parse(data["info_trans"].ToString()) == 0, infoBufferGet);
            else
                TranscriptInfo.instance.FinishUpdateServer(goldSet);
            TranscriptInfo.instance.GetInfo();
        }

        public static void SetInfo(bool goldSet)
        {
            instance.StartCoroutine(instance._SetI(goldSet));
        }

        /// <summary>
        /// The reply is scanned for a "bad_key" or "false" key. Either one aborts with the error
        /// panel, shown only once while errorInfo is unset. Any other reply goes whole to
        /// Info(false, ...), so it must carry the info, info_trans, info_locked and info_encript
        /// fields.
        /// </summary>
        public IEnumerator _SetI(bool goldSet)
        {
            WWWForm form = new WWWForm();
            form.AddField("idPlayer", PlayerSave.GetString("PlayerID"));

            WWW hs_blob = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/setAllInfo.php?", form);
            yield return hs_blob;

            if (hs_blob.error != null)
            {
                Debug.Log("There was an error set finish info: " + hs_blob.error);
            }
            else
            {
                JsonData data = JsonMapper.ToObject(hs_blob.text);
                List<string> keys = new List<string>(data.Keys);

                for (int  i = 0; i < keys.Count; i++)
                {
                    if(keys[i] == "bad_key")
                    {
                        if(!errorInfo)
                        {
                            // Climbs three parents from startPanel to reach the AnimationMenu, so
                            // this depends on that exact hierarchy depth.
                            TranscriptInfo.instance.startPanel.transform.parent.transform.parent.transform.parent.gameObject.GetComponent<AnimationMenu>().Close();
                            UIMenu.PanelOk(LocalizationManager.GetWord("ErrorPurchase"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
                            errorInfo = true;
                        }
                        // The coroutine ends here even when errorInfo was already set, so Info
                        // never runs on a rejected reply.
                        yield break;
                    }
                    else if(keys[i] == "false")
                    {
                        if(!errorInfo)
                        {
                            // The local transcript buffer is cleared only on the first "false"
                            // reply, inside the errorInfo guard.
                            PlayerSave.SetInt("BufferInfo", 0);
                            MyDebug.Log("Finish transcript info: false: " + hs_blob.text);
                            TranscriptInfo.instance.startPanel.transform.parent.transform.parent.transform.parent.gameObject.GetComponent<AnimationMenu>().Close();
                            UIMenu.PanelOk(LocalizationManager.GetWord("ErrorPurchase"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
                            errorInfo = true;
                        }
                        yield break;
                    }
                }
                Info(false, data, goldSet);
            }
        }
        #endregion
    }
}
