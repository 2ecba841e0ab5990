/*
 * Provides static entry points for league data, each of which starts a coroutine on the single
 * instance. The alliance league and battle requests post PlayerAllianceID to server scripts, parse
 * the JSON reply and pass it to LeagueUI. LeagueUI's loading state is switched on before the
 * request and off after it. GetPW shows the player table after one frame, built from an empty
 * JsonData. count keeps the total from the alliance league reply.
 */
using System.Collections;
using UnityEngine;
using LitJson;
using NetworkAsync.Alliance;
using NetworkAsync.Profile;

namespace NetworkAsync.League
{
    public class League : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; every static method here reaches coroutines through it.
        /// </summary>
        public static League instance;
        [HideInInspector]
        public int count;
        [HideInInspector]
        public YourData yourData = new YourData();


        void Awake()
        {
            instance = this;
        }

        public static void SetPlayerToLeague()
        {
            instance._GetFirst();
        }

        public void _GetFirst()
        {
            StartCoroutine(GetFirst());
        }
        IEnumerator GetFirst()
        {
            yield return new WaitForEndOfFrame();

            
        }


        public static void GetPlayer(int current)
        {
            instance._GetPW(current);
        }

        public void _GetPW(int current)
        {
            StartCoroutine(GetPW(current));
        }

        /// <summary>
        /// Shows loading for one frame, then draws the player table from an empty JsonData, so no
        /// server rows come through this path.
        /// </summary>
        IEnumerator GetPW(int current)
        {
            LeagueUI.instance.Panel(false);
            yield return new WaitForEndOfFrame();
            LeagueUI.instance.Panel(true);
            LeagueUI.instance.SetUI(LeagueUI.Type.Player, new JsonData());
        }

        public static void SetIdLeaguePlayer(int idLeague)
        {
            instance.Set(idLeague);
        }

        public void Set(int idLeague)
        {
            StartCoroutine(_Set(idLeague));
        }

        IEnumerator _Set(int idLeague)
        {

            yield return new WaitForEndOfFrame();

        }

        public static void GetPlayerLeague()
        {
            instance._GetPWL();
        }

        public void _GetPWL()
        {
            StartCoroutine(GetPWL());
        }

        IEnumerator GetPWL()
        {

            yield return new WaitForEndOfFrame();

        }

        public static void SetPlayerLeagueFinish()
        {
            instance._GetPWLF();
        }

        public void _GetPWLF()
        {
            StartCoroutine(GetPWLF());
        }

        IEnumerator GetPWLF()
        {

            yield return new WaitForEndOfFrame();

        }

        public static void GetAllianceLeague()
        {
            instance.StartCoroutine(instance._GetAL());
        }

        /// <summary>
        /// Posts the alliance id to the league script on the leaderboard host.
        /// </summary>
        public IEnumerator _GetAL()
        {
            LeagueUI.instance.Panel(false);
            WWWForm form = new WWWForm();
            form.AddField("idAlliance", PlayerSave.GetString("PlayerAllianceID"));

            WWW get = new WWW(ServerData.typeHost + ServerData.hostLeaderboard + "/Server/League/getAlliance.php?", form);
            yield return get;
            // On error the loading image goes and the table stays empty.
            if (get.error != null)
            {                
                Debug.LogError("There was an error getting the alliance league: " + get.error);
                LeagueUI.instance.Panel(true);
            }else
            {
                
                // The reply is parsed twice, once for count and once for SetUI. If parsing fails
                // it throws before Panel(true), which leaves the loading image shown.
                count = int.Parse(JsonMapper.ToObject(get.text)["count"].ToString());
                LeagueUI.instance.Panel(true);
                LeagueUI.instance.SetUI(LeagueUI.Type.Alliance, JsonMapper.ToObject(get.text));
            }
        }



        public static void GetBatlle()
        {


            instance.StartCoroutine(instance._GetBattle());
        }

        IEnumerator _GetBattle()
        {
            LeagueUI.instance.Panel(false);

            WWWForm form = new WWWForm();
            form.AddField("idAlliance", PlayerSave.GetString("PlayerAllianceID"));

            // Battle data goes to the host chosen by ServerData.valueHost from ServerData.hosts,
            // not to hostLeaderboard.
            WWW get = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/League/getDataBattle.php?", form);
            yield return get;
            if (get.error != null)
            {
                Debug.Log("There was an error getting the get alliance: " + get.error);
                LeagueUI.instance.Panel(true);
            }
            else
            {
                // Here the data is set before the panel reopens, the reverse of the order used by
                // the alliance league path.
                LeagueUI.instance.SetDataBatlle(JsonMapper.ToObject(get.text));
                LeagueUI.instance.Panel(true);
            }
        }

        /// <summary>
        /// Serializable so Unity can serialize it. Every field is a string, and icon starts empty
        /// instead of null.
        /// </summary>
        [System.Serializable]
        public class UserAlliance
        {
            public string icon = string.Empty;
            public string info;
            public string name;
            public string id;
            public string beginner;
            public string playerLeague;
            public string allianceLeague;
            public string place;
            public string percentWin;
        }

        /// <summary>
        /// Same fields as Leaderboard.YourData plus an integer league.
        /// </summary>
        public class YourData
        {
            public string id;
            public string name;
            public string icon;
            public string info;
            public string place;
            public int league;
        }
    }

}
