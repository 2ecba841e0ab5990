/*
 * Gives an enemy a random crypto amount from 0 to 19 at start and clears its key flag.
 */
using UnityEngine;

public class ItemEnemy : MonoBehaviour
{
    [HideInInspector]
    public int crypto;
    [HideInInspector]
    public bool key = true;

    void Start()
    {
        crypto = Random.Range(0, 20);
        key = false;
    }
}
