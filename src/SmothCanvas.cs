/*
 * Waits one second, then fades the CanvasGroup's alpha out at speed per second and destroys the
 * object once alpha reaches 0.01 or below.
 */
using UnityEngine;

public class SmothCanvas : MonoBehaviour 
{
    CanvasGroup _group;
    float timer = 1;
    [SerializeField] float speed = 1;

	void Awake () 
    {
     _group = GetComponent<CanvasGroup>();
	}
	
	void Update () 
    {
        timer -= Time.deltaTime;
        if (timer < 0)
        {
            // Example: with speed 1, alpha falls from 1 in about one more second, about two
            // seconds in total.
            _group.alpha -= Time.deltaTime * speed;
            if (_group.alpha <= 0.01)
                Destroy(gameObject);
        }
	}
}
