/*
 * Draws the leaderboard panel: a list of PanelRank rows, a row for the user, a title label and a
 * "shown / total" counter. Open, OpenAlliance and OpenShadow record the active board and scope,
 * then ask Leaderboard for data using the current length. Leaderboard calls back into Panel and
 * SetUI. Next and Back move lenght by max, keep it between max and Leaderboard.instance.count, and
 * repeat the same query. lenght is zero until DefaultLenght sets it to max.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using LitJson;

namespace NetworkAsync.Leaderboard
{
    public class LeaderboardUI : MonoBehaviour
    {
        public enum Type { Player, Alliance, Shadow }
        public static LeaderboardUI instance;
        [SerializeField]
        GameObject panelLeaderboard;
        [SerializeField]
        ScrollRect scrollPanel;
        [SerializeField]
        GameObject prefabPanel;
        [SerializeField]
        RectTransform parentList;
        [SerializeField]
        GameObject panel;
        [SerializeField]
        GameObject imgLoad;
        [SerializeField]
        Button[] buttons;
        [SerializeField]
        PanelRank panelPlayer;
        [SerializeField]
        Text textLabel;
        [SerializeField]
        Text textCount;

        /// <summary>
        /// Number of rows requested so far, sent to the server as "Current"; it changes in steps of
        /// max.
        /// </summary>
        int lenght;
        /// <summary>
        /// Page size; it is sent as "Max" and is also the step used by Next and Back.
        /// </summary>
        public int max = 5;
        /// <summary>
        /// Remembered so Next and Back repeat the last scope.
        /// </summary>
        bool local;
        /// <summary>
        /// Remembered so Next and Back re-request the same board.
        /// </summary>
        Type _type;


        /// <summary>
        /// Rows currently drawn; SetUI clears them before building new ones.
        /// </summary>
        List<GameObject> listPLayer = new List<GameObject>();

        void Awake()
        {
            instance = this;
        }


        /// <summary>
        /// Call before opening a board; otherwise the first request sends 0 as "Current".
        /// </summary>
        public void DefaultLenght()
        {
            lenght = max;
        }

        public void Open(bool _local)
        {
            local = _local;

            Leaderboard.GetPlayer(_local, lenght);

            textLabel.text = LocalizationManager.GetWord("UIMenu_147");
            _type = Type.Player;
            // The event name carries board and scope, for example "Open leaderboard player local".
            Analytics.CustomEvent("Open leaderboard player " + (_local ? "local" : "world"), new Dictionary<string, object>{});
        }

        public void OpenAlliance(bool _local)
        {
            local = _local;

            Leaderboard.GetAlliance(_local, lenght);
            textLabel.text = LocalizationManager.GetWord("UIMenu_150");
            _type = Type.Alliance;
            Analytics.CustomEvent("Open leaderboard alliance " + (_local ? "local" : "world"), new Dictionary<string, object>{});
        }

        public void OpenShadow(bool _local)
        {
            local = _local;

            Leaderboard.GetShadow(_local, lenght);
            textLabel.text = LocalizationManager.GetWord("UIMenu_153");
            _type = Type.Shadow;
            Analytics.CustomEvent("Open leaderboard shadow " + (_local ? "local" : "world"), new Dictionary<string, object>{});
        }

        public void ButtonSelect(int index)
        {
            for (int a = 0; a < buttons.Length; a++)
            {
                buttons[a].interactable = true;
            }
            // index must be within buttons; every other button is re-enabled, so only the selected
            // one is disabled.
            buttons[index].interactable = false;
        }

        public void Panel(bool _open)
        {
            // The outer panel is always activated; _open switches between the content and the
            // loading image.
            panelLeaderboard.SetActive(true);
            panel.SetActive(_open);
            imgLoad.SetActive(!_open);
        }

        public void SetUI(Type _typeLeader, JsonData jd)
        {
            RemovePanelPlayer();
            // If JsonToValue.JsonNull reports "id_players" as null, no rows are built, but the
            // counter and the user's row are still set.
            if (!JsonToValue.JsonNull(jd, "id_players"))
            {
                for (int a = 0; a < jd["id_players"].Count; a++)
                {
                    GameObject ob = Instantiate(prefabPanel);
                    ob.transform.SetParent(parentList);
                    // Icons are loaded only for alliance boards, from Resources path
                    // "UI/Alliance/" plus the icon name. The beginner flag is always "0".
                    ob.GetComponent<PanelRank>().SetData(jd["id_players"][a]["place"].ToString(), jd["id_players"][a]["name"].ToString(),
                    jd["id_players"][a]["score"].ToString(), jd["id_players"][a]["id"].ToString(),
                    _typeLeader == Type.Alliance ? Resources.Load<Sprite>("UI/Alliance/" + jd["id_players"][a]["icon"].ToString()) : null,
                    _typeLeader == Type.Alliance ? true : false,
                    _typeLeader == Type.Shadow ? true : false, "0");

                    listPLayer.Add(ob);
                }
            }

            
            // The left number is lenght clamped to count, the right is the reply's "count".
            // Example: lenght 15, count 12 gives "12 / 12"; lenght 10, count 40 gives "10 / 40".
            textCount.text = (lenght > Leaderboard.instance.count ? Leaderboard.instance.count : lenght).ToString() + " / " + jd["count"].ToString();


            SetYourPanel(_typeLeader, jd);

            // On the alliance board the user's row appears only if the player has an alliance id
            // and count is nonzero.
            if (_typeLeader == Type.Alliance)
                panelPlayer.gameObject.SetActive(PlayerSave.GetString("PlayerAllianceID") != string.Empty ? Leaderboard.instance.count != 0 : false);
            else panelPlayer.gameObject.SetActive(true);

            // Waits a frame for the new rows to lay out before scrolling to the top.
            StartCoroutine(Scroll());
        }

        IEnumerator Scroll()
        {
            yield return new WaitForEndOfFrame();
            scrollPanel.verticalNormalizedPosition = 1;
        }

        private void SetYourPanel(Type _typeLeader, JsonData jd)
        {
            // Fills the user's own row from the player_ fields with an empty id.
            panelPlayer.SetData(jd["player_place"].ToString(), jd["player_name"].ToString(),
            jd["player_score"].ToString(), string.Empty,
            _typeLeader == Type.Alliance ? Resources.Load<Sprite>("UI/Alliance/" + jd["player_icon"].ToString()) : null,
            _typeLeader == Type.Alliance ? true : false,
            _typeLeader == Type.Shadow ? true : false, 
            "0");
        }

        
        /// <summary>
        /// Example with max 5 and count 12: lenght 5 becomes 10; then 10 + 5 = 15 is not below 12,
        /// so lenght becomes 12.
        /// </summary>
        public void Next()
        {
            if (lenght + max < Leaderboard.instance.count)
            {
                lenght += max;
            }else lenght = Leaderboard.instance.count;


            if (_type == Type.Player)
                Leaderboard.GetPlayer(local, lenght);
            else if (_type == Type.Alliance)
                Leaderboard.GetAlliance(local, lenght);
            else if (_type == Type.Shadow)
                Leaderboard.GetShadow(local, lenght);
        }

        /// <summary>
        /// Example with max 5: lenght 12 becomes 7; then 7 - 5 = 2 is below 5, so lenght goes back
        /// to 5.
        /// </summary>
        public void Back()
        {
            if (lenght - max < max)
            {
                lenght = max;
            }
            else lenght -= max;


            if (_type == Type.Player)
                Leaderboard.GetPlayer(local, lenght);
            else if (_type == Type.Alliance)
                Leaderboard.GetAlliance(local, lenght);
            else if (_type == Type.Shadow)
                Leaderboard.GetShadow(local, lenght);
        }

        /// <summary>
        /// Destroys every drawn row and empties the list so the next SetUI starts from nothing.
        /// </summary>
        public void RemovePanelPlayer()
        {
            for (int a = 0; a < listPLayer.Count; a++)
            {
                Destroy(listPLayer[a]);
            }
            listPLayer.Clear();
        }
    }
}
