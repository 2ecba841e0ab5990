/*
 * Hands itself, with its room array, to ControlGame on Start.
 */
using UnityEngine;

public class BaseObject : MonoBehaviour
{
    public GameObject[] room;

    void Start()
    {
        ControlGame.instance.SetBaseObject(this);
    }
}
