using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Energy for attacks. It comes back over server time: every "EnergySpeed" seconds after
/// "EnergyTime" (the server time of the last restore, or of the last attack, FindEnemy.ValueTime)
/// restore "EnergyGuard" points, up to "MaxEnergy". Get runs with the server clock from
/// getAllData; while the menu stays open the clock is carried on by frame time, so the energy
/// and the panel's countdown keep going.
/// </summary>
public class Energy : MonoBehaviour
{
    public static Energy instance;

    public GameObject panel;
    public Text textTime;
    public Text textEnergy;

    private bool clock;
    private double serverTime;

    void Awake()
    {
        instance = this;
    }

    /// <summary>Restores the energy due by the server time `utcNow` (unix seconds).</summary>
    public void Get(string utcNow)
    {
        int now;
        if (!int.TryParse(utcNow, out now))
        {
            MyDebug.Log("Energy: bad server time " + utcNow);
            return;
        }

        serverTime = now;
        clock = true;
        Restore(now);
    }

    /// <summary>The "not enough energy" panel: energy now and time to the next point.</summary>
    public void OpenPanel()
    {
        if (panel != null)
            panel.SetActive(true);
        UpdatePanel();
    }

    void Update()
    {
        if (!clock)
            return;

        serverTime += Time.deltaTime;
        if (PlayerSave.GetInt("Energy") < PlayerSave.GetInt("MaxEnergy") && (int)serverTime >= NextPointTime())
            Restore((int)serverTime);

        if (panel != null && panel.activeSelf)
            UpdatePanel();
    }

    private void Restore(int now)
    {
        int energy = PlayerSave.GetInt("Energy");
        int max = PlayerSave.GetInt("MaxEnergy");
        int last = PlayerSave.GetInt("EnergyTime");

        if (energy >= max)
            return;

        // No restore point yet (or one from a clock ahead of this one): counting starts now.
        if (last <= 0 || last > now)
        {
            PlayerSave.SetInt("EnergyTime", now);
            PlayerSaveFile.SaveFile();
            return;
        }

        int steps = (now - last) / Speed();
        if (steps <= 0)
            return;

        energy = Mathf.Min(max, energy + steps * PointsPerStep());
        PlayerSave.SetInt("Energy", energy);
        // The part of a step already passed counts toward the next point; a full bar starts over.
        PlayerSave.SetInt("EnergyTime", energy >= max ? now : last + steps * Speed());
        PlayerSaveFile.SaveFile();

        if (UIMenu.instance != null)
            UIMenu.GetEnergy();
    }

    private int NextPointTime()
    {
        return PlayerSave.GetInt("EnergyTime") + Speed();
    }

    private void UpdatePanel()
    {
        int energy = PlayerSave.GetInt("Energy");
        int max = PlayerSave.GetInt("MaxEnergy");

        if (textEnergy != null)
            textEnergy.text = energy + "/" + max;

        if (textTime != null)
        {
            if (energy >= max || !clock)
            {
                textTime.text = string.Empty;
            }
            else
            {
                int seconds = Mathf.Max(0, NextPointTime() - (int)serverTime);
                textTime.text = (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
            }
        }
    }

    private static int Speed()
    {
        int speed = PlayerSave.GetInt("EnergySpeed");
        return speed > 0 ? speed : 300;
    }

    private static int PointsPerStep()
    {
        int points = PlayerSave.GetInt("EnergyGuard");
        return points > 0 ? points : 1;
    }
}
