/*
 * Keeps the player's renderer and the joystick's background circle hidden until one frame plus 0.1
 * s after start, then shows both together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerSpawn : MonoBehaviour
{
    [SerializeField]
    Renderer _renderer;

    private void Awake()
    {
        _renderer.enabled = false;
    }

    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        Joystik.instance.bgCircle.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        _renderer.enabled = true;
        Joystik.instance.bgCircle.gameObject.SetActive(true);
    }
}
