using UnityEngine;

/// <summary>
/// On-screen action button (prefab "UI/ButtonItem") that FallowImg keeps over a world object.
/// CanvasFallow gives it either the HackingObj to hack or the ItemFind container to open; the
/// button's onClick is wired to Click.
/// </summary>
public class ButtonItem : MonoBehaviour
{
    [HideInInspector]
    public HackingObj hackingObj;

    [HideInInspector]
    public ItemFind itemFind;

    /// <summary>
    /// Opens the hacking panel for the console or server, or opens the container.
    /// </summary>
    public void Click()
    {
        AudioManager.Play("Button");

        if (hackingObj != null)
        {
            Hacking.instance.Open(hackingObj);
        }
        else if (itemFind != null)
        {
            LevelMenu.instance.SendItemEnemy(itemFind);
        }
    }
}
