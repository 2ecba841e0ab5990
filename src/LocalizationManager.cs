/*
 * Loads UI text for one language from an XML TextAsset in Resources/Lang and serves it through
 * static lookups. Awake picks the language code from the saved setting, or from the system
 * language if none is saved. It then fills a Key→Word dictionary from the string elements under
 * Data. SetLangKey saves a new code, reloads the dictionary and refreshes the dependent UI
 * singletons.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.IO;
using System;

public class LocalizationManager : MonoBehaviour {

	// Для ссылки на класс
	public static LocalizationManager instance = null;
	
	// Для выбора языка
	[HideInInspector]
	public TextAsset langFile;
	[HideInInspector]
	public string lang;
	public string GetLang()
	{
		return lang;
	}
	/// <summary>
	/// Only saves the code; the lang field and dictionary stay as they are until _Start runs again.
	/// </summary>
	public void SetLang(string lan)
	{
		PlayerSave.SetString("SLanguageLL", lan, true);
	}
	/// <summary>
	/// Array order sets the indices used by KeySystemLang and IntFromKey.
	/// </summary>
	private string[] keys = new string[]{"ENG", "RUS", "CNI"};


	// Для заполнения
	[HideInInspector]
	public Dictionary<string, string> languages;

	// Для доступа к данным
	XmlReader reader;
	XmlDocument xmlDoc = new XmlDocument();

	[HideInInspector]
	public string Lang
	{
		get
		{
			return lang;
		}
		// Setting the property also saves the value, so _Start's assignments persist the chosen
		// code.
		set
		{
			PlayerSave.SetString("SLanguageLL", value, true);
			lang = value;
		}
	}

	void Awake () {
		instance = this;
		_Start();
	}

	/// <summary>
	/// Each call replaces the dictionary; a duplicate Key attribute makes Add throw.
	/// </summary>
	private void _Start () {
		if (PlayerSave.GetString("SLanguageLL", true) == String.Empty)
		{
			Lang = KeySystemLang(Application.systemLanguage.ToString());
		}
		else{
			Lang = PlayerSave.GetString("SLanguageLL", true);
		}
		langFile = Resources.Load("Lang/" + lang) as TextAsset;

		// Подготавливается Dictionary
		
		languages = new Dictionary<string, string> ();
		
		// Инициализация класса XmlReader.
		
		reader = XmlReader.Create (new StringReader (langFile.text));
		
		// Файл .xml загружается как XmlDocument.
		
		xmlDoc.Load (reader);
		
		// Собираем все слова в узлы
		
		XmlNodeList localizationList = xmlDoc["Data"].GetElementsByTagName ( "string" );
		
		for (int i = 0; i < localizationList.Count; i ++)
		{
			languages.Add (localizationList[i].Attributes ["Key"].Value, localizationList [i].Attributes ["Word"].Value);
		}
	}

	public static string GetWord (string lan, string key) {
		string word = string.Empty;
		
		// A missing key is logged and an empty string is returned.
		try {
			word = instance.languages[key];
		} catch {
			Debug.LogError("Not key language    " + key + "    in file " + instance.langFile.name);
		}
		
		return word;
	}
	
	/// <summary>
	/// Метод для возврата перевода по ключу
	/// </summary>
	/// <param name="key">Ключ</param>
	public static string GetWord (string key) {
		string word = string.Empty;
		
		try {
			word = instance.languages[key];
		} catch {
			Debug.LogError("Not key language    " + key + "    in file " + instance.langFile.name);
		}
		
		return word;
	}
	/// <summary>
	/// Метод для смены локализации по ключу
	/// </summary>
	/// <param name="key">Ключ</param>
	public static void SetLangKey (string _key) {
		// Saving must come before _Start, because _Start reads the saved code.
		PlayerSave.SetString("SLanguageLL", _key, true);
		instance._Start();
		PlayerSaveFile.SaveFile();
		UIMenu.instance.SetLang();
		NetworkAsync.Alliance.AllianceUI.instatnce.Start();
		Purhaser.instance.SetLang();
		DailyQuest.instance.SetUI();
	}
	/// <summary>
	/// Unsupported languages, e.g. "German", fall back to keys[0], "ENG".
	/// </summary>
	private string KeySystemLang (string _sytemLang) {
		string _key = string.Empty;
		if (_sytemLang == "English")
			_key = keys[0];
		else if (_sytemLang == "Russian")
			_key = keys[1];
		else if (_sytemLang == "Chinese")
			_key = keys[2];
		else
			_key = keys[0];
		return _key;
	}
	/// <summary>
	/// For example "RUS" gives 1; an unknown code gives -1.
	/// </summary>
	public int IntFromKey (string key)
	{
		int index = -1;
		for (int i = 0; i < keys.Length; i++) {
			if (key == keys[i])
				index = i;
		}
		return index;
	}
}
