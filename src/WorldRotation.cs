using UnityEngine;

/// <summary>
/// Spinning globe of the "searching" view in Find Players: FindEnemy opens it when the search
/// starts and ProfileBase stops it once the enemy list or base data has arrived.
/// </summary>
public class WorldRotation : MonoBehaviour
{
    public static WorldRotation instance;

    /// <summary>
    /// Degrees per second around the globe's up axis.
    /// </summary>
    [SerializeField]
    private float speed = 30f;

    private bool rotation;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Shows the globe and starts spinning it.
    /// </summary>
    public void Open()
    {
        instance = this;
        gameObject.SetActive(true);
        rotation = true;
    }

    public void Stop()
    {
        rotation = false;
    }

    void Update()
    {
        if (rotation)
            transform.Rotate(Vector3.up, speed * Time.deltaTime);
    }
}
