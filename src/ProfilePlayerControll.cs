using UnityEngine;
using LitJson;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// An empty component; Start and Update do nothing.
/// </summary>
public class ProfilePlayerControll : MonoBehaviour {

    
    
    // Use this for initialization
    void Start () {
    }
    
    // Update is called once per frame
    void Update () {
    }
}
