/*
 * Asynchronously loads the scene whose name callers first store in static nameLoad.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadScene : MonoBehaviour
{
    public static string nameLoad;

    public void Load()
    {
        SceneManager.LoadSceneAsync(nameLoad);
    }
}
