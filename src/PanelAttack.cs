/*
 * Fills one row of the attack list from server strings, where "-1" marks missing data. Its buttons
 * open the listed player's profile or start an attack on that player's base.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

using UnityEngine.UI;

public class PanelAttack : MonoBehaviour
{
    [SerializeField]
    GameObject buttonAttack = default;
    [SerializeField]
    Text nameText = default, nameAlliance = default, crypto = default, info = default, lang = default;

    string id;

    public void Set(string _id, string _name, string _nameAlliance, string _info, string _crytpo, string _status, string attack)
    {
        lang.text = LocalizationManager.GetWord("Attack");

        id = _id;
        nameText.text = _name != "-1" ? _name : LocalizationManager.GetWord("NotData");
        nameAlliance.text = _nameAlliance;

        
        crypto.text = _crytpo;
        info.text = _info;
        // The alliance label is hidden when the player has none.
        nameAlliance.enabled = _nameAlliance != "-1";
        // The attack button shows only when the name is known, status is "0" and attack is "0".
        // For example, a status of "1" hides it.
        buttonAttack.SetActive(_name != "-1" ? _status == "0" ? attack == "0" : false : false);
    }

    public void OpenProfile()
    {
        // A row without a player id opens no profile, but the analytics event is still sent.
        if (id != "-1")
        {
            NetworkAsync.Alliance.AllianceControll.instance.OpenProfilePlayer(id);
        }
        Analytics.CustomEvent("Open profile player from list attack", new Dictionary<string, object>
        {
        });
    }

    public void Attack()
    {
        // Both flags are set before the finder opens and the base loads, so those steps see an
        // attack that started from this list.
        FindEnemy.instance.takeRevenge = true;
        GameControllInLevel.afterListAttack = true;
        AudioManager.Play("Button");
        FindEnemy.instance.OpenPanelFind();
        ProfileBase.LoadData(id);
        Analytics.CustomEvent("Attack from list attack", new Dictionary<string, object>
        {
        });
    }
}
