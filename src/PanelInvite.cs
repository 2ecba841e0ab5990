/*
 * One row for an alliance invitation. Set stores the alliance id, loads the icon sprite named by
 * the code and localizes the two button labels. Accept joins at once if the player has no
 * alliance; otherwise it passes this row to a confirmation panel. Reject, and a direct join,
 * remove the invite and destroy the row.
 */
using NetworkAsync.Alliance;
using NetworkAsync.Profile;

using UnityEngine;
using UnityEngine.UI;

public class PanelInvite : MonoBehaviour
{
    [SerializeField]
    private Image icon = default;
    [SerializeField]
    private Text nameAlliance = default;

    private string idAlliance;
    [SerializeField]
    private Text[] lang = default;

    public void Set(string _idAlliance, string _icon, string _name)
    {
        idAlliance = _idAlliance;
        icon.sprite = Icon(_icon);
        nameAlliance.text = _name;

        lang[0].text = LocalizationManager.GetWord("Accept");
        lang[1].text = LocalizationManager.GetWord("Reject");
    }

    private Sprite Icon(string code)
    {
        // Resources.Load returns null when no sprite exists at that path, which leaves the icon
        // empty.
        return Resources.Load<Sprite>("UI/Alliance/" + code);
    }

    public void More()
    {
        AudioManager.Play("Button");
        AllianceUI.instatnce.panelAlliance.SetActive(true);
        AllianceControll.instance.MoreAlliance(idAlliance, string.Empty);
        // The row has to sit four levels below an object that carries AnimationMenu. That menu
        // closes after the alliance panel opens.
        transform.parent.parent.parent.parent.GetComponent<AnimationMenu>().Close();
    }

    public void Accept()
    {
        AudioManager.Play("Button");
        AllianceControll.instance.nameAlliance = nameAlliance.text;
        // An empty stored alliance id means the player belongs to none and can join directly.
        if (PlayerSave.GetString("PlayerAllianceID", false) == string.Empty)
        {
            NetworkAsync.Alliance.Alliance.JoinAlliance(idAlliance, PlayerSave.GetString("PlayerID", false));
            NetworkAsync.Alliance.Alliance.SetListInviteRemove(idAlliance);
            RemovePanel();
        }
        else
            ProfilePlayerUI.instance.PanelSureOpen(idAlliance, this);
    }

    public void Reject()
    {
        AudioManager.Play("Button");
        NetworkAsync.Alliance.Alliance.SetListInviteRemove(idAlliance);
        RemovePanel();
    }

    public void RemovePanel()
    {
        // The short delay lets the button's own handling finish before the row is removed.
        Destroy(this.gameObject, .1f);
    }
}
