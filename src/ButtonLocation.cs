/*
 * Shows a flag sprite loaded from Resources "UI/Flags/" by location name, using the saved country
 * code instead when currentCountry is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonLocation : MonoBehaviour
{
    public string nameLocation;
    [SerializeField]
    private Image img;
    [SerializeField]
    private bool currentCountry;

    public void GetLocation()
    {
        if (currentCountry)
            nameLocation = PlayerSave.GetString("CountryCode", false);

        img.sprite = Resources.Load<Sprite>("UI/Flags/" + nameLocation);
    }
}
