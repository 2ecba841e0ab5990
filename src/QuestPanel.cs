/*
 * Shows one quest slot and handles its buttons. Quest.Open calls Set, which picks a layout from
 * the quest's numeric type and stores the type and award for the handlers. Each handler changes
 * persisted progress through Quest.Set, Quest.Reset or Quest.DestroyQuest, saves, and calls
 * Quest.instance.Open, which destroys and rebuilds every panel, this one included.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System;
using LitJson;

public class QuestPanel : MonoBehaviour
{
	[SerializeField]
	private Text label;
	[SerializeField]
	private Text progressText;
	[SerializeField]
	private Text crypto;
	[SerializeField]
	private Text gold;
	[SerializeField]
	private Text takeText;
	[SerializeField]
	private Text textSubscribe;
	[SerializeField]
	private Image imgProgress;
	[SerializeField]
	private GameObject[] imgAward;
	[SerializeField]
	private GameObject panelProgress;
	[SerializeField]
	private GameObject panelTakeAward;
	[SerializeField]
	private GameObject panelSubscribe;
	[SerializeField]
	private GameObject panelMail;
	[SerializeField]
	private GameObject panel;
	[SerializeField]
	private GameObject panelSex;

	private int typeAward;
	private int award;
	private int typeQuest;

	[SerializeField]
	private InputField inputMail;
	[SerializeField]
	private InputField inputCode;
	[SerializeField]
	private Dropdown dropdown;
	/// <summary>
	/// Indexed by the quest type number in Subscribe, so entries 1 to 4 line up with the four
	/// subscribe types; entry 0 is not a subscribe type.
	/// </summary>
	private string[] url = { string.Empty, "https://www.facebook.com/groups/examplegroup/", "https://vk.com/examplestudio", "https://twitter.com/examplestudio", "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID" };
	/// <summary>
	/// Must be supplied through SetJsonData before ChangeCode reads its code_mail field.
	/// </summary>
	private JsonData jd;

	public void Set(int _type, int targetProgress, int progress, int typeAward, int award)
	{
		label.text = LocalizationManager.GetWord("Quest_" + _type);
		takeText.text = LocalizationManager.GetWord("Take");
		textSubscribe.text = LocalizationManager.GetWord("Subscribe");
		// Done once progress reaches target; for example target 3 and progress 3 give true.
		bool complited = targetProgress <= progress;

		panelSex.SetActive(false);

		// Any type other than 0 to 4 gets the progress bar while unfinished; type 29 passes here
		// too and is then overridden below.
		if (_type != 0 && _type != 1 && _type != 3 && _type != 4 && _type != 2)
		{
			panel.SetActive(true);
			panelMail.SetActive(false);
		
			panelSubscribe.SetActive(false);
			panelProgress.SetActive(!complited);
			panelTakeAward.SetActive(complited);
		}
		if (_type == 0 )
		{
			panel.SetActive(false);
			panelMail.SetActive(true);
			panelTakeAward.SetActive(complited);
			// Mail quest steps: progress 0 asks for the mail and progress 1 for the code; at other
			// unfinished values neither input shows.
			inputMail.gameObject.SetActive(!complited && progress == 0);
			inputCode.gameObject.SetActive(!complited && progress == 1);
			inputMail.placeholder.GetComponent<Text>().text = LocalizationManager.GetWord("EnterMail");
			inputCode.placeholder.GetComponent<Text>().text = LocalizationManager.GetWord("EnterCode");
		}

		if (_type == 1 || _type == 3 || _type == 4 || _type == 2)
		{
			panel.SetActive(true);
			panelMail.SetActive(false);
			panelSubscribe.SetActive(!complited);
			panelTakeAward.SetActive(complited);
		}

		if (_type == 29)
		{
			panel.SetActive(false);
			panelMail.SetActive(false);
			panelSex.SetActive(!complited);
			panelTakeAward.SetActive(complited);

			dropdown.captionText.text = LocalizationManager.GetWord("SelectSex");
			dropdown.options[0].text = LocalizationManager.GetWord("SelectSex");
			dropdown.options[1].text = LocalizationManager.GetWord("SelectSex_0");
			dropdown.options[2].text = LocalizationManager.GetWord("SelectSex_1");
		}



		// Progress 2 of target 5 fills 0.4 of the bar and reads 2/5.
		imgProgress.fillAmount = (float)progress / targetProgress;
		progressText.text = progress.ToString() + "/" + targetProgress.ToString();

		for (int i = 0; i<imgAward.Length; i++)
		{
			imgAward[i].SetActive(false);
		}
		// typeAward selects the icon, 0 for crypto and 1 for gold as in TypeQuest.TypeAward; both
		// amount texts show the same number.
		imgAward[typeAward].SetActive(true);

		crypto.text = award.ToString();
		gold.text = award.ToString();

		this.typeAward = typeAward;
		this.award = award;
		typeQuest = _type;

	}

	/// <summary>
	/// Credits the award to crypto or gold, then DestroyQuest frees every slot of this quest type
	/// and rebuilds the panels before the save.
	/// </summary>
	public void Take()
	{
		if (typeAward == 0)
		{
			EncriptValue.AddInt("Crypto", award);
			UIMenu.GetCrypto();
			UIMenu.instance.SetCrypto();

		}
		if (typeAward == 1)
		{
			EncriptValue.AddInt("Gold", award);
			UIMenu.GetGold();
			UIMenu.instance.SetGold();
		}
		Quest.instance.DestroyQuest((TypeQuest.Type)typeQuest);
		PlayerSave.Save();
		Analytics.CustomEvent("Quest: Take award", new Dictionary<string, object>());
	}

	/// <summary>
	/// Counts the subscription as one step of progress, then opens the page for this type.
	/// </summary>
	public void Subscribe()
	{
		Quest.Set((TypeQuest.Type)typeQuest);
		PlayerSave.Save();
		Quest.instance.Open();
		Application.OpenURL(url[typeQuest]);
	}
		
	/// <summary>
	/// Moves mail progress from 0 to 1 so the rebuilt panel asks for the code, then sends the
	/// address to the server.
	/// </summary>
	public void EnterMail()
	{
		Quest.Set((TypeQuest.Type)typeQuest);
		PlayerSave.Save();
		Quest.instance.Open();
		StartCoroutine(SetMail());
		Analytics.CustomEvent("Quest: Enter email", new Dictionary<string, object>());
	}
		
	// Set mail in server
	private IEnumerator SetMail()
	{

		// Posts the player id and the displayed mail text as form fields; only a failed request is
		// logged, and the response body is not read.
		WWWForm form = new WWWForm();
		form.AddField("idPlayer", PlayerSave.GetString("PlayerID"));
		form.AddField("Mail", inputMail.textComponent.text);
		WWW phpGet = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/setMail.php?", form);

		yield return phpGet;
		if (phpGet.error != null)
		{
			Debug.LogError("There was an error getting the set mail : " + phpGet.error);
		}
	}

	/// <summary>
	/// Colours the code red, or green when it equals code_mail from the JSON set through
	/// SetJsonData; EnterCode treats green as the verified state.
	/// </summary>
	public void ChangeCode()
	{
		inputCode.textComponent.color = Color.red;
		if  (jd["code_mail"].ToString() == inputCode.textComponent.text)
		{
			inputCode.textComponent.color = Color.green;
		}
	}

	public void SetJsonData(JsonData jd)
	{
		this.jd = jd;
	}

	/// <summary>
	/// Only a code that ChangeCode turned green advances progress, taking the mail quest from 1 to
	/// 2.
	/// </summary>
	public void EnterCode()
	{
		if (inputCode.textComponent.color == Color.green)
		{
			Quest.Set((TypeQuest.Type)typeQuest);
			PlayerSave.Save();
			Quest.instance.Open();
		}
	}

	/// <summary>
	/// Sets progress back to 0 so the panel asks for the mail again.
	/// </summary>
	public void ResetMail()
	{
		Quest.Reset((TypeQuest.Type)typeQuest);
		PlayerSave.Save();
		Quest.instance.Open();
		Analytics.CustomEvent("Quest: Reset email", new Dictionary<string, object>());
	}

	/// <summary>
	/// Option 0 is the placeholder and does nothing; 1 sends Male and 2 sends Female to the
	/// profile, stores it locally and counts one step of progress.
	/// </summary>
	public void SetSex()
	{
		if (dropdown.value == 0)
		{
			return;
		}
		string value = string.Empty;
		if (dropdown.value == 1)
		{
			value = "Male";
		}
		if(dropdown.value ==2)
		{
			value = "Female";
		}
		NetworkAsync.Profile.ProfilePlayer.Set("Sex", value, string.Empty);
		PlayerSave.SetString("SexPlayer", value);
		Quest.Set((TypeQuest.Type)typeQuest);
		PlayerSave.Save();
		Quest.instance.Open();
	}


}
