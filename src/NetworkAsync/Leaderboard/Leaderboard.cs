/*
 * Fetches leaderboard data for players, alliances or shadow scores by posting a form to a server
 * script, then hands the parsed JSON to LeaderboardUI. Each static entry point starts a coroutine
 * on the single instance. Each coroutine shows the loading state and posts an id, the local flag,
 * the current length, the page size and the country code. On success it stores the server's total
 * in count, reopens the panel and calls SetUI. On a request error it only reopens the panel.
 * LeaderboardUI reads count to clamp its paging and its counter.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.Analytics;
namespace NetworkAsync.Leaderboard
{
    public class Leaderboard : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the static Get methods start their coroutines on it, so they need Awake to
        /// have run first.
        /// </summary>
        public static Leaderboard instance;
        [HideInInspector]
        public int count;



        void Awake()
        {
            instance = this;
        }

        public static void GetPlayer(bool local, int current)
        {
            instance.StartCoroutine(instance._GetPW(local, current));
        }

        /// <summary>
        /// current is LeaderboardUI's running length, sent as "Current"; Max carries the page size.
        /// </summary>
        public IEnumerator _GetPW(bool local, int current)
        {
            LeaderboardUI.instance.Panel(false);
            // The scope flag is sent as the text "true" or "false".
            string _local = local ? "true" : "false";

            WWWForm form = new WWWForm();
            // The player and shadow boards send PlayerID, while the alliance board sends
            // PlayerAllianceID.
            form.AddField("id", PlayerSave.GetString("PlayerID"));
            form.AddField("Local", _local);
            form.AddField("Current", current);
            form.AddField("Max", LeaderboardUI.instance.max);
            form.AddField("Country", PlayerSave.GetString("CountryCode"));

            WWW get = new WWW(ServerData.typeHost + ServerData.hostLeaderboard + "/Server/Leaderboards/getPlayer.php?", form);
            yield return get;
            // SetUI is not called on error, so the rows from the previous request stay on screen.
            if (get.error != null)
            {                
                MyDebug.Log("There was an error getting the player table: " + get.error);
                LeaderboardUI.instance.Panel(true);
                yield break;
            }
            
            JsonData jd = JsonMapper.ToObject(get.text);
            // int.Parse throws if "count" is missing or not numeric; the coroutine then ends with
            // the loading image still shown.
            count = int.Parse(jd["count"].ToString());

            LeaderboardUI.instance.Panel(true);
            LeaderboardUI.instance.SetUI(LeaderboardUI.Type.Player, jd);
        }

        public static void GetAlliance(bool local, int current)
        {
            instance.StartCoroutine(instance._GetA(local, current));
        }

        IEnumerator _GetA(bool local, int current)
        {
            LeaderboardUI.instance.Panel(false);
            string _local = local ? "true" : "false";

            WWWForm form = new WWWForm();
            // The alliance board identifies the requester by alliance, not by player.
            form.AddField("id", PlayerSave.GetString("PlayerAllianceID"));
            form.AddField("Local", _local);
            form.AddField("Current", current);
            form.AddField("Max", LeaderboardUI.instance.max);
            form.AddField("Country", PlayerSave.GetString("CountryCode"));

            WWW get = new WWW(ServerData.typeHost + ServerData.hostLeaderboard + "/Server/Leaderboards/getAlliance.php?", form);
            yield return get;
            if (get.error != null)
            {                
                MyDebug.LogError("There was an error getting the alliance: " + get.error);
                LeaderboardUI.instance.Panel(true);
                yield break;
            }
            
            JsonData jd = JsonMapper.ToObject(get.text);
            // Same parse as the player board; count is overwritten by whichever board answered
            // last.
            count = int.Parse(jd["count"].ToString());

            LeaderboardUI.instance.Panel(true);
            LeaderboardUI.instance.SetUI(LeaderboardUI.Type.Alliance, jd);
        }

        public static void GetShadow(bool local, int current)
        {
            instance.StartCoroutine(instance._GetS(local, current));
        }

        IEnumerator _GetS(bool local, int current)
        {
            LeaderboardUI.instance.Panel(false);
            string _local = local ? "true" : "false";

            WWWForm form = new WWWForm();
            form.AddField("id", PlayerSave.GetString("PlayerID"));
            form.AddField("Local", _local);
            form.AddField("Current", current);
            form.AddField("Max", LeaderboardUI.instance.max);
            form.AddField("Country", PlayerSave.GetString("CountryCode"));

            WWW get = new WWW(ServerData.typeHost + ServerData.hostLeaderboard + "/Server/Leaderboards/getShadow.php?", form);
            yield return get;
            if (get.error != null)
            {                
                MyDebug.Log("There was an error getting the shadow score: " + get.error);
                LeaderboardUI.instance.Panel(true);
                yield break;
            }

            JsonData jd = JsonMapper.ToObject(get.text);
            // Shadow requests share the same count field, so switching boards resets the paging
            // limit.
            count = int.Parse(jd["count"].ToString());

            LeaderboardUI.instance.Panel(true);
            LeaderboardUI.instance.SetUI(LeaderboardUI.Type.Shadow, jd);
        }

        /// <summary>
        /// Plain string holder for one entry's id, name, icon, info and place.
        /// </summary>
        public class YourData
        {
            public string id;
            public string name;
            public string icon;
            public string info;
            public string place;
        }
    }
}
