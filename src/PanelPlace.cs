/*
 * Fills one award separator row with a localized label, the crypto and gold amounts, and a cup
 * when cup is true; the gold block is hidden when gold is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelPlace : MonoBehaviour 
{
	[SerializeField] private GameObject cupImg;
	[SerializeField] private GameObject panelGold;
	[SerializeField] private Text crypto;
	[SerializeField] private Text gold;
	[SerializeField] private Text lang;


	public void Set(int _crypto, int _gold, bool cup)
	{
		lang.text = LocalizationManager.GetWord("Award");
		crypto.text = _crypto.ToString();
		gold.text = _gold.ToString();
		cupImg.SetActive(cup);
		panelGold.SetActive(_gold == 0 ? false : true);
	}
}
