/*
 * Counts strikes per ban category in saved player data and, once a category reaches the threshold,
 * posts a ban for that category to the server and sends the player to the menu through the "load"
 * scene. RemoveBan resets every category's counter and clears the ban value on the profile.
 */
using UnityEngine;

public class BanController : MonoBehaviour
{
    public enum Type
    {
        Shop,
        Editor,
        StartGameEditor,
        Player_high,
        Player_shadow
    }

    /// <summary>
    /// Each call adds one strike under the key "TypeBane" plus the category name and saves it.
    /// Example with the default attempt of 4: three earlier strikes plus this one gives 4, which is
    /// at least 4, so the ban is posted.
    /// </summary>
    public static void Set(Type _type, int attempt = 4)
    {
        // In the editor the counter is zeroed first, so the increment below always leaves it at 1
        // and a default threshold above 1 is never reached there.
        if (Application.isEditor)
            PlayerSave.SetInt("TypeBane" + _type, 0, false);

        PlayerSave.SetInt("TypeBane" + _type, PlayerSave.GetInt("TypeBane" + _type, false) + 1, false);
        PlayerSave.Save();
        MyDebug.Log("Set ban: " + PlayerSave.GetInt("TypeBane" + _type, false) + ", Type: " + _type);
        if (PlayerSave.GetInt("TypeBane" + _type, false) >= attempt)
        {
            MyDebug.Log("BAN!!!");
            WWWForm form = new WWWForm();
            form.AddField("idPlayer", PlayerSave.GetString("PlayerID", false));
            form.AddField("Type", _type.ToString());
            WWW ban = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/setBan.php?", form);
            // The game type is switched to Menu and the load scene is given the saved player scene
            // ("Scene_" plus its number) as its target before the "load" scene is opened.
            ControlGame._typeGame = ControlGame.TypeGame.Menu;
            LoadScene.nameLoad = "Scene_" + PlayerSave.GetInt("SceneGamePlayer", false);
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("load");
        }
    }

    /// <summary>
    /// A value of 0 leaves everything unchanged; any other value resets every counter and sets the
    /// profile's "Ban" field to "0".
    /// </summary>
    public static void RemoveBan(int value)
    {
        if (value == 0)
            return;

        // Walks the enum by index and turns each index back into a Type, so this relies on the
        // enum values running 0, 1, 2 and so on as declared.
        for (int i = 0; i < System.Enum.GetNames(typeof(Type)).Length; i++)
        {
            PlayerSave.SetInt("TypeBane" + (Type)System.Enum.ToObject(typeof(Type), i), 0, false);
        }
        PlayerSave.Save();
        NetworkAsync.Profile.ProfilePlayer.Set("Ban", "0", string.Empty);
    }
}
