using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Laser tripwire of the base (GameObject "Laser", tag "Laser"). Like the turret it is powered
/// while inside at least one generator zone. Its beam runs along its forward to the first
/// obstacle; in play a player or drone breaking the beam raises the alarm. Destroying the last
/// powering generator switches it off for good (TurnOffLaser score); electro stuns it for a time.
/// </summary>
public class Laser : MonoBehaviour
{
    /// <summary>
    /// Where the drone's lightning bolt ends on this laser.
    /// </summary>
    public Transform electroSpawn;

    [SerializeField] private float lenghtLaser = 20f;
    [SerializeField] private LayerMask mask = ~0;
    [SerializeField] private GameObject electroEffect = null;

    private LineRenderer line;
    private List<GameObject> listGenerator = new List<GameObject>();
    private bool turnedOff;
    private int electroCount;
    private bool visible = true;
    private bool crossed;

    void Awake()
    {
        line = GetComponent<LineRenderer>();
    }

    void Start()
    {
        ControlGame.instance.SetLaser(this);
        Beam();
    }

    void Update()
    {
        Beam();
    }

    /// <summary>
    /// Hides the beam while the base editor drags the laser and shows it again on drop.
    /// </summary>
    public void SetLine(bool value)
    {
        visible = value;
        Beam();
    }

    /// <summary>
    /// A powering generator was destroyed; when none remains the laser goes off for good.
    /// </summary>
    public void TurnOff(GameObject generator)
    {
        listGenerator.Remove(generator);
        if (listGenerator.Count <= 0 && !turnedOff)
        {
            turnedOff = true;
            ScoreLevel.SetLevelScore(ScoreLevel.TypeLevelScore.TurnOffLaser);
            Beam();
        }
    }

    /// <summary>
    /// Stuns the laser for `time` seconds; it comes back when the last shock ends.
    /// </summary>
    public void Electro(float time)
    {
        electroCount++;
        if (electroEffect != null)
            electroEffect.SetActive(true);
        Beam();
        StartCoroutine(EndElectro(time));
    }

    IEnumerator EndElectro(float time)
    {
        yield return new WaitForSeconds(time);
        electroCount--;
        if (electroCount > 0)
            yield break;
        if (electroEffect != null)
            electroEffect.SetActive(false);
        Beam();
    }

    /// <summary>
    /// Draws the beam to the first collider on `mask` (its own collider is ignored) and, in play,
    /// raises the alarm once each time a player or drone enters the beam.
    /// </summary>
    private void Beam()
    {
        bool on = visible && listGenerator.Count > 0 && !turnedOff && electroCount == 0;
        if (line != null)
            line.enabled = on;
        if (!on)
        {
            crossed = false;
            return;
        }

        Vector3 start = transform.position;
        Vector3 end = start + transform.forward * lenghtLaser;
        bool cross = false;

        RaycastHit hit;
        if (Physics.Raycast(start, transform.forward, out hit, lenghtLaser, mask) && hit.collider.transform.root != transform.root)
        {
            end = hit.point;
            GameObject obj = hit.collider.gameObject;
            cross = obj.CompareTag("PlayerCollider") || obj.CompareTag("Drone");
        }

        if (line != null)
        {
            line.positionCount = 2;
            line.SetPosition(0, start);
            line.SetPosition(1, end);
        }

        bool playing = ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase;
        if (playing && cross && !crossed && GameControllInLevel.instance != null)
            GameControllInLevel.instance.Alarm();
        crossed = cross;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("GeneratorZone"))
        {
            if (listGenerator.IndexOf(other.gameObject.transform.parent.gameObject) == -1)
                listGenerator.Add(other.gameObject.transform.parent.gameObject);
            Beam();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("GeneratorZone"))
        {
            listGenerator.Remove(other.gameObject.transform.parent.gameObject);
            Beam();
        }
    }
}
