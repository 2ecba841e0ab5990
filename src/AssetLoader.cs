/*
 * Loads one GameObject asynchronously from an asset bundle file in the Raw folder under the data
 * path, starting when the object wakes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetLoader : MonoBehaviour
{
    private void Awake()
    {
        //Load one single prefabs from Assets
        StartCoroutine(LoadBundle());
    }

    IEnumerator LoadBundle()
    {
        WWW test = new WWW("file://" + Application.dataPath + "/Raw/YourAssetBundleName.unity3d");
        yield return test;
        Debug.Log(test + " WWW Test");
        AssetBundle bundle = test.assetBundle;
        Debug.Log(bundle + " BUNDLE");
        AssetBundleRequest request = bundle.LoadAssetAsync("your_game_object", typeof(GameObject));
        yield return request;
        GameObject obj = request.asset as GameObject;
        // Unload(false) frees the bundle itself but leaves the object already loaded from it in
        // memory.
        bundle.Unload(false);
        test.Dispose();
    }
}
