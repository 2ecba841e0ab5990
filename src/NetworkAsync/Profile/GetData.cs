/*
 * Batches profile field updates into one POST. Each Set appends "name,value;" to dataToServer, and
 * only the first call starts Send, so later calls during its two-second wait join the same batch.
 * Send clears ProfilePlayer.setValue if it still points here, posts idPlayer and Data, logs the
 * result, and destroys the object a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NetworkAsync.Profile
{
    public class GetData : MonoBehaviour
    {
        string dataToServer = string.Empty;
        string url;
        ProfilePlayer profilePlayer;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        bool once = true;
        public void Set(string url, string nameTable, string value, string id, ProfilePlayer pp)
        {
            // For example, setting Gold to 5 and then Level to 2 builds "Gold,5;Level,2;".
            dataToServer += nameTable + ",";
            dataToServer += value + ";";
            this.url = url;
            profilePlayer = pp;
            if (once)
            {
                StartCoroutine(Send(id));
            }
            once = false;
        }

        public IEnumerator Send(string id)
        {
            yield return new WaitForSeconds(2f);
            if (profilePlayer.setValue == gameObject)
                profilePlayer.setValue = null;
            WWWForm form = new WWWForm();
            // An empty id falls back to the saved PlayerID.
            form.AddField("idPlayer", id == string.Empty ? PlayerSave.GetString("PlayerID") : id);
            form.AddField("Data", dataToServer);

            WWW post = new WWW(url, form);

            yield return post;
            if (post.error != null)
            {
                MyDebug.Log("There was an error getting the set value array: " + post.error);
            }
            else
            {
                MyDebug.Log("Set data: " + post.text);
            }
            Destroy(gameObject, 1f);
        }
    }
}
