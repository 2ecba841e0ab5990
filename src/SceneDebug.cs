/*
 * Loads a base for viewing from the serialized id. Start posts the id to host, reads the scene
 * name from the first JSON entry of the reply, sets static game state for Menu mode, and loads the
 * "load" scene asynchronously.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using UnityEngine.SceneManagement;

public class SceneDebug : MonoBehaviour
{
    public static SceneDebug instance;

    public string host;
    public static string hostMain;

    [SerializeField]
    string id;

    private void Awake()
    {
        instance = this;
    }

	IEnumerator Start ()
	{
        // Without an id no request is sent and the scene stays as it is.
        if (id == string.Empty)
        {
            print("Dont id!!!");
            yield break;
        }
        ServerData.hosts[0] = "eu1.gameserver.example";
        // A static copy of host for code that has no reference to this instance.
        hostMain = host;
      
        WWWForm form = new WWWForm();
        form.AddField("idPlayer", id);

        WWW baseRequest = new WWW(host + "/Server/ProfilePlayer/getBaseData.php?", form);
        yield return baseRequest;
        if (baseRequest.error != null)
        {
            MyDebug.LogError("There was an error getting the base debug: " + baseRequest.error);
        }
        print(baseRequest.text);
        LoadGame.debug = true;
        ProfileBase.idEnemy = id;
        GameControllInLevel.numRestart = 0;
        ControlGame._typeGame = ControlGame.TypeGame.Menu;
        // A reply whose first entry has scene 3 makes nameLoad "Scene_3".
        LoadScene.nameLoad = "Scene_" + JsonMapper.ToObject(baseRequest.text)[0]["scene"].ToString();
        SceneManager.LoadSceneAsync("load");
    }
	
}
