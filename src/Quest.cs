/*
 * Keeps three persisted quest slots filled from the inspector list and shows each as a panel. All
 * slot state lives in PlayerSave: QuestListDraw_i holds an index into listQuest or -1 for an empty
 * slot, QuestValueToGo_i holds that slot's progress, and QuestIndexArray plus a quest index set to
 * -1 removes that quest from later draws. Game code reports progress through the static Set and
 * Reset, which read the slots through the instance assigned in Awake. QuestPanel buttons call
 * DestroyQuest and Open, and Open refills empty slots before rebuilding every panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;
using System;
using UnityEngine.UI;

public class Quest : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake; the static Set and Reset dereference it, so they need a Quest loaded in
	/// the scene.
	/// </summary>
	public static Quest instance;
	[SerializeField]
	private GameObject panel;
	[SerializeField]
	private GameObject imgNew;
	/// <summary>
	/// Panel template loaded from Resources in Start; Open instantiates it, so Open depends on
	/// Start having run.
	/// </summary>
	private GameObject prefab;
	[SerializeField]
	private Transform[] parentPanel;
	/// <summary>
	/// Panels made by the last Open, added in slot order, so objQuest[i] is slot i's panel;
	/// DestroyQuest relies on this.
	/// </summary>
	private List<QuestPanel> objQuest = new List<QuestPanel>();
	public List<TypeQuest> listQuest = new List<TypeQuest>();
	/// <summary>
	/// Candidate quest indices built by SetArray and consumed by IndexQuest within one CreateQuest
	/// call.
	/// </summary>
	private List<int> listNumber = new List<int>();

	private void Awake()
	{
		instance = this;
	}

	public void OpenQuest()
	{
		panel.SetActive(true);
		Open();
	}

	private void Start()
	{
		if (prefab == null)
		{
			prefab = (GameObject)Resources.Load("UI/QuestPanel");
		}

		// Lights the new-quest badge if any filled slot already has progress at or above its
		// target, meaning an award is waiting.
		for (int i = 0; i < 3; i++)
		{
			if (PlayerSave.GetInt("QuestListDraw_" + i) != -1)
			{
				if (listQuest[PlayerSave.GetInt("QuestListDraw_" + i)].target <= PlayerSave.GetInt("QuestValueToGo_" + i))
				{
					
					SetImgNew(0);
				}

			}
		}

		GetImgNew();
	}

	public  void Open()
	{
		// Slots are filled before the panels are built, so a slot freed by DestroyQuest shows its
		// replacement at once.
		CreateQuest();
		ClearObj();

		for (int i = 0; i < 3; i++)
		{
			int indexQ = PlayerSave.GetInt("QuestListDraw_" + i);
			GameObject obj = Instantiate(prefab, parentPanel[i]);
			objQuest.Add(obj.GetComponent<QuestPanel>());
			// Empty slots still get a panel, only hidden, so objQuest stays aligned with slot
			// numbers.
			if (indexQ == -1)
			{
				obj.SetActive(false);
				continue;
			}
			objQuest[i].Set(
				(int)listQuest[indexQ]._type,
				listQuest[indexQ].target,
				PlayerSave.GetInt("QuestValueToGo_" + i),
				(int)listQuest[indexQ]._typeAward,
				listQuest[indexQ].award);
		}

		// Opening the list counts as seeing it, so the badge is turned off.
		SetImgNew(-1);
		Analytics.CustomEvent("Quest: Open", new Dictionary<string, object>());
	}

	private void CreateQuest()
	{
		// First run only: marks all three slots empty and, unless the device language is Russian,
		// excludes every SubscrideVk quest from drawing.
		if (PlayerSave.GetInt("QuestStartGame") == 0)
		{
			for (int i = 0; i < 3; i++)
			{
				PlayerSave.SetInt("QuestListDraw_" + i, -1);
			}

			for (int i = 0; i < listQuest.Count; i++)
			{
				if (Application.systemLanguage.ToString() != "Russian")
				{
					if (listQuest[i]._type == TypeQuest.Type.SubscrideVk)
					{
						PlayerSave.SetInt("QuestIndexArray" + i, -1);
					}
				}
			}
			PlayerSave.SetInt("QuestStartGame", 1);
		}

		// Refills only when at least one slot is empty; filled slots keep their quest and
		// progress.
		if (PlayerSave.GetInt("QuestListDraw_0") == -1 || PlayerSave.GetInt("QuestListDraw_1") == -1 || PlayerSave.GetInt("QuestListDraw_2") == -1)
		{
			print("Create quest");
			listNumber.Clear();
			SetArray();
			for (int i =0; i <3; i++)
			{
				// If the pool runs out, the remaining slots stay -1 and show as hidden panels.
				if (PlayerSave.GetInt("QuestListDraw_" + i) == -1 && listNumber.Count > 0)
				{
					PlayerSave.SetInt("QuestListDraw_" + i, IndexQuest());
					// Marks the drawn quest as used, so later SetArray calls skip it even after it
					// is completed.
					PlayerSave.SetInt("QuestIndexArray" + PlayerSave.GetInt("QuestListDraw_" + i), -1);
				}
			}
			SetImgNew(0);
			PlayerSave.Save();
		}
	}

	/// <summary>
	/// Builds listNumber from quests not yet excluded, walking categories 0 to 4 and scanning the
	/// next category only while the current one has fewer than three candidates. Example: category
	/// 0 has 2 eligible quests and category 1 has 5, so listNumber gets all 7 and category 2 is
	/// never scanned; draws can then mix both categories.
	/// </summary>
	private void SetArray()
	{
		List<int> category0 = new List<int>();
		List<int> category1 = new List<int>();
		List<int> category2 = new List<int>();
		List<int> category3 = new List<int>();
		List<int> category4 = new List<int>();

		for (int i = 0; i < listQuest.Count; i++)
		{
			if (listQuest[i].category == 0 && PlayerSave.GetInt("QuestIndexArray" + i) != -1)
			{
				category0.Add(i);
			}
		}

		if (category0.Count < 3)
		{
			for (int i = 0; i < listQuest.Count; i++)
			{
				if (listQuest[i].category == 1 && PlayerSave.GetInt("QuestIndexArray" + i) != -1)
				{
					category1.Add(i);
				}
			}

			if (category1.Count < 3)
			{
				for (int i = 0; i < listQuest.Count; i++)
				{
					if (listQuest[i].category == 2 && PlayerSave.GetInt("QuestIndexArray" + i) != -1)
					{
						category2.Add(i);
					}
				}

				if (category2.Count < 3)
				{
					for (int i = 0; i < listQuest.Count; i++)
					{
						if (listQuest[i].category == 3 && PlayerSave.GetInt("QuestIndexArray" + i) != -1)
						{
							category3.Add(i);
						}
					}

					if (category3.Count < 3)
					{
						for (int i = 0; i < listQuest.Count; i++)
						{
							if (listQuest[i].category == 4 && PlayerSave.GetInt("QuestIndexArray" + i) != -1)
							{
								category4.Add(i);
							}
						}
					}
				}
			}
		}

		foreach (int value in category0)
		{
			listNumber.Add(value);
		}
		foreach (int value in category1)
		{
			listNumber.Add(value);
		}
		foreach (int value in category2)
		{
			listNumber.Add(value);
		}
		foreach (int value in category3)
		{
			listNumber.Add(value);
		}
		foreach (int value in category4)
		{
			listNumber.Add(value);
		}
	}

	/// <summary>
	/// Random pick without replacement: int Range excludes its maximum, so with 4 candidates it
	/// takes one of positions 0 to 3 and removes it. The caller checks that the list is not empty.
	/// </summary>
	private int IndexQuest()
	{
		int randomQuest = UnityEngine.Random.Range(0, listNumber.Count);
		int indexQ = listNumber[randomQuest];
		listNumber.RemoveAt(randomQuest);
		return indexQ;
	}

	/// <summary>
	/// Clears every slot whose quest has this type, resets its progress and destroys its panel,
	/// then Open draws replacements and rebuilds all panels. Matching is by type, so two slots
	/// holding quests of the same type are cleared together.
	/// </summary>
	public void DestroyQuest(TypeQuest.Type _type)
	{
		for (int i = 0; i < 3; i++)
		{
			if (PlayerSave.GetInt("QuestListDraw_" + i) != -1 && _type == instance.listQuest[PlayerSave.GetInt("QuestListDraw_" + i)]._type)
			{
				Analytics.CustomEvent("Quest: Succesful type " + instance.listQuest[PlayerSave.GetInt("QuestListDraw_" + i)]._type, new Dictionary<string, object>());
				Analytics.CustomEvent("Quest: Succesful category " + instance.listQuest[PlayerSave.GetInt("QuestListDraw_" + i)].category, new Dictionary<string, object>());
				PlayerSave.SetInt("QuestIndexArray" + PlayerSave.GetInt("QuestListDraw_" + i), -1);
				PlayerSave.SetInt("QuestListDraw_" + i, -1);
				PlayerSave.SetInt("QuestValueToGo_" + i, 0);
				ClearObj(i);
			}
		}
		
		Open();
	}

	/// <summary>
	/// Adds value to the progress of every slot whose quest has this type, except in the scene
	/// named Tutorial. Nothing is saved here; callers call PlayerSave.Save. Example: slot 1 holds a
	/// StealthLevel quest at 2, and Set(StealthLevel, 3) makes it 5.
	/// </summary>
	public static void Set(TypeQuest.Type _type, int value = 1)
	{
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Tutorial")
		{
			if (PlayerSave.GetInt("QuestListDraw_0") != -1 && _type == instance.listQuest[PlayerSave.GetInt("QuestListDraw_0")]._type)
			{
				PlayerSave.SetInt("QuestValueToGo_0", PlayerSave.GetInt("QuestValueToGo_0") + value);
			}
			if (PlayerSave.GetInt("QuestListDraw_1") != -1 && _type == instance.listQuest[PlayerSave.GetInt("QuestListDraw_1")]._type)
			{
				PlayerSave.SetInt("QuestValueToGo_1", PlayerSave.GetInt("QuestValueToGo_1") + value);
			}
			if (PlayerSave.GetInt("QuestListDraw_2") != -1 && _type == instance.listQuest[PlayerSave.GetInt("QuestListDraw_2")]._type)
			{
				PlayerSave.SetInt("QuestValueToGo_2", PlayerSave.GetInt("QuestValueToGo_2") + value);
			}
		}
	}

	/// <summary>
	/// Overwrites the progress of matching slots with value, 0 by default; unlike Set it also runs
	/// in the Tutorial scene.
	/// </summary>
	public static void Reset(TypeQuest.Type _type, int value = 0)
	{
		if (PlayerSave.GetInt("QuestListDraw_0") != -1 && _type == instance.listQuest[PlayerSave.GetInt("QuestListDraw_0")]._type)
		{
			PlayerSave.SetInt("QuestValueToGo_0", value);
		}
		if (PlayerSave.GetInt("QuestListDraw_1") != -1 && _type == instance.listQuest[PlayerSave.GetInt("QuestListDraw_1")]._type)
		{
			PlayerSave.SetInt("QuestValueToGo_1", value);
		}
		if (PlayerSave.GetInt("QuestListDraw_2") != -1 && _type == instance.listQuest[PlayerSave.GetInt("QuestListDraw_2")]._type)
		{
			PlayerSave.SetInt("QuestValueToGo_2", value);
		}
	}


	private void ClearObj()
	{
		for (int i = 0; i < objQuest.Count; i++)
		{
			Destroy(objQuest[i].gameObject);
		}
		objQuest.Clear();
	}

	/// <summary>
	/// Destroys one slot's panel but leaves its entry in objQuest until the next Open clears the
	/// list.
	/// </summary>
	private void ClearObj(int value)
	{
		Destroy(objQuest[value].gameObject);
	}

	public void SetQ(int value)
	{
		Set(TypeQuest.Type.StealthLevel, value);
	}

	/// <summary>
	/// Persists the badge flag: 0 means unseen quests and shows imgNew, any other value hides it.
	/// </summary>
	public void SetImgNew(int value)
	{
		PlayerSave.SetInt("ImgNewQuest", value);
		GetImgNew();
	}

	public void GetImgNew()
	{
		imgNew.SetActive(PlayerSave.GetInt("ImgNewQuest") == 0);
	}

}
