/*
 * Shows and grants one shop pack. Set picks the pack kind, whose Type value is also the index of
 * its panel, and the price tier in typeMoney, fills the panel text, and keeps both. FinishBuy
 * later grants the matching crypto, gold, VIP time, shield, cards or flash items and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SalePack : MonoBehaviour
{
	[SerializeField]
	private PanelItem[] panelImg;
	[SerializeField]
	private Money[] typeMoney;
	private int typePack;
	/// <summary>
	/// Random flash variant chosen while the text is filled, so FinishBuy grants the same variant
	/// the panel showed.
	/// </summary>
	private int flashDataType;
	private Type _type;
	public enum Type { Crypto, Gold, VIP, Shield, Card, FlashData }

	/// <summary>
	/// value is a Type number and a panelImg index; _typeMoney indexes typeMoney and is kept for
	/// FinishBuy.
	/// </summary>
	public void Set(int value, int _typeMoney)
	{
		_type = (Type)value;
		panelImg[value].panel.SetActive(true);
		TextUpdate(_type, _typeMoney);
		typePack = _typeMoney;
	}

	private void TextUpdate(Type t, int value)
	{
		if (t == Type.Crypto)
		{
			panelImg[0].topText.text = typeMoney[value].crypto.ToString();
		}
		if (t == Type.Gold)
		{
			panelImg[1].topText.text = typeMoney[value].gold.ToString();
		}
		if (t == Type.VIP)
		{
			panelImg[2].topText.text = UtcToTime.Minute(typeMoney[value].vip, true).ToString();
		}
		if (t == Type.Shield)
		{
			panelImg[3].topText.text = UtcToTime.Minute(typeMoney[value].shield, false).ToString();
		}
		if (t == Type.Card)
		{
			panelImg[4].topText.text = LocalizationManager.GetWord("UIMenu_129");
			panelImg[4].downText.text = Cards(value);
		}
		if (t == Type.FlashData)
		{
			flashDataType = UnityEngine.Random.Range(0, typeMoney[value].flash.Length);
			panelImg[5].topText.text = typeMoney[value].flash[flashDataType].number + " " + LocalizationManager.GetWord("Cards");
			panelImg[5].downText.text = typeMoney[value].flash[flashDataType].dataSize + "k";
		}
	}

	/// <summary>
	/// Three lines, one per level band; for example low 3 reads as 3 cards of levels 1-4.
	/// </summary>
	private string Cards(int value)
	{
		return typeMoney[value].cardChance.low + " " + LocalizationManager.GetWord("Cards") + " 1-4 " + LocalizationManager.GetWord("Lvl") + Environment.NewLine
			+ typeMoney[value].cardChance.midlle + " " + LocalizationManager.GetWord("Cards") + " 5-7 " + LocalizationManager.GetWord("Lvl") + Environment.NewLine
				+ typeMoney[value].cardChance.high + " " + LocalizationManager.GetWord("Cards") + " 8-10 " + LocalizationManager.GetWord("Lvl") + Environment.NewLine;

	}

	public void FinishBuy()
	{
		// Shows the confirmation first, then grants by the stored kind and tier.
		UIMenu.PanelOk(LocalizationManager.GetWord("FinishBuyPack"),false, UIMenu.OkPanelClose, UIMenu.OkPanelClose , "Ok");
		if (_type == Type.Crypto)
		{
			EncriptValue.AddInt("Crypto", typeMoney[typePack].crypto);
			UIMenu.GetCrypto();
			UIMenu.instance.SetCrypto();
		}
		if (_type == Type.Gold)
		{
			EncriptValue.AddInt("Gold", typeMoney[typePack].gold);
			UIMenu.GetGold();
			UIMenu.instance.SetGold();
		}
		if (_type == Type.VIP)
		{
			Vip.instance.SetVipAward(typeMoney[typePack].vip, false);
		}
		if (_type == Type.Shield)
		{
			Shield.instance.SetShiled(typeMoney[typePack].shield.ToString(), false);
		}
		if (_type == Type.Card)
		{
			Issunace(typePack);
		}
		if (_type == Type.FlashData)
		{
			// Creates number items of Item20, each carrying dataSize.
			for (int i=0; i < typeMoney[typePack].flash[flashDataType].number; i++)
			{
				Purhaser.instance.inventary.CreateItem("Item20", typeMoney[typePack].flash[flashDataType].dataSize);
			}
		}
		PlayerSave.Save();
	}
		
	/// <summary>
	/// Draws low, midlle and high counts of cards; int Range excludes its maximum, so the bands are
	/// 0-3, 4-6 and 7-9, the zero-based form of the 1-4, 5-7 and 8-10 shown by Cards, and NewCards
	/// is called last.
	/// </summary>
	private void Issunace(int value)
	{
		for (int i = 0; i<typeMoney[value].cardChance.low; i++)
		{
			DrawningCard.instance.Type(UnityEngine.Random.Range(0, 4), false);
		}
		for (int i = 0; i<typeMoney[value].cardChance.midlle; i++)
		{
			DrawningCard.instance.Type(UnityEngine.Random.Range(4, 7), false);
		}
		for (int i = 0; i<typeMoney[value].cardChance.high; i++)
		{
			DrawningCard.instance.Type(UnityEngine.Random.Range(7, 10), false);
		}
		DrawningCard.instance.NewCards();
	}

	/// <summary>
	/// Weighted pick: scales a random value by the weight total and walks the weights, subtracting
	/// each. With {1, 3} and a point of 2.5, 2.5 is not below 1 and leaves 1.5, which is below 3,
	/// giving 1. The last index is the fallback when the point reaches the total.
	/// </summary>
	private float Choose(float[] probs)
	{

		float total = 0;
		foreach (float elem in probs)
		{
			total += elem;
		}
		float randomPoint = UnityEngine.Random.value * total;
		for (int i = 0; i < probs.Length; i++)
		{
			if (randomPoint < probs[i])
				return i;
			else
				randomPoint -= probs[i];
		}
		return probs.Length - 1;
	}

	[System.Serializable]
	public class PanelItem
	{
		public GameObject panel;
		public Text topText;
		public Text downText;
	}

	/// <summary>
	/// One price tier; which field is read depends on the pack kind.
	/// </summary>
	[System.Serializable]
	public class Money
	{
		public string name;
		public int crypto;
		public int gold;
		public int vip;
		public int shield;
		public CardChance cardChance;
		public FlashData[] flash;

	}

	[System.Serializable]
	public class CardChance
	{
		public int low;
		public int midlle;
		public int high;
	}

	[System.Serializable]
	public class FlashData
	{
		public int number;
		public int dataSize;
	}

}
