/*
 * Controls the settings panel and is kept as a static singleton. Start restores the three mixer
 * volumes and sliders from PlayerSave, and Open refreshes the labels and toggles. The slider,
 * toggle and input callbacks write changes back to PlayerSave, and some of them also save to file
 * or send the value to the player profile through NetworkAsync. ValidateInput, hooked in OnEnable,
 * filters characters typed into the name field, and a name is sent only when it has at least three
 * characters.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
public class Settings : MonoBehaviour 
{
	public static Settings instance;
    [SerializeField] Text textId;
    [SerializeField] Text textVersion;
    [SerializeField] InputField inputName;
    [SerializeField] AudioMixerGroup soundGroup;
    [SerializeField] AudioMixerGroup effectGroup;
    [SerializeField] AudioMixerGroup musicGroup;
    [SerializeField] Slider soundSlider;
    [SerializeField] Slider effectSlider;
    [SerializeField] Slider musicSlider;
    [SerializeField] Toggle _fps;
    [SerializeField] Toggle notification;
    [SerializeField] Toggle notInfo;


    void Awake() 
    {
        instance = this;
    }

    void Start ()
    {
        // A stored music volume of 0 is taken as no saved settings. All three volumes are then
        // seeded from the sliders' current values before being read back below.
        if (PlayerSave.GetFloat("VolumeMusic") == 0)
        {
            PlayerSave.SetFloat("VolumeMusic", musicSlider.value);
            PlayerSave.SetFloat("VolumeSound", soundSlider.value);
            PlayerSave.SetFloat("VolumeEffect", effectSlider.value);
        }
        // Each volume is pushed to its mixer's exposed parameter and mirrored on its slider, so
        // the mixer and the UI start from the same stored value.
        soundGroup.audioMixer.SetFloat("setVolume", PlayerSave.GetFloat("VolumeSound"));
        soundSlider.value = PlayerSave.GetFloat("VolumeSound");
        musicGroup.audioMixer.SetFloat("setMusic", PlayerSave.GetFloat("VolumeMusic"));
        musicSlider.value = PlayerSave.GetFloat("VolumeMusic");
        effectGroup.audioMixer.SetFloat("setEffect", PlayerSave.GetFloat("VolumeEffect"));
        effectSlider.value = PlayerSave.GetFloat("VolumeEffect");
    }

    public void Open()
    {

         LangFile();
         // 30FPS stores 1 for on. The two push keys are inverted, with 0 meaning the toggle is on.
         _fps.isOn = PlayerSave.GetInt("30FPS") == 1 ? true : false;
         notification.isOn = PlayerSave.GetInt("ResolutionPush") == 0 ? true : false;
         notInfo.isOn = PlayerSave.GetInt("ResolutionPushInfo") == 0 ? true : false;         
    }

    void LangFile()
    {
        textId.text = LocalizationManager.GetWord("YourId") + " " + PlayerSave.GetString("PlayerID");

        textVersion.text = LocalizationManager.GetWord("Beta") + " " + LocalizationManager.GetWord("version") + " " + Application.version;
    }

    public void WriteToUs() 
    {
        // Device details are joined into one underscore-separated string for the mail body.
        string body = "Devices_info" +
                  "__devicesModel_" + SystemInfo.deviceModel +
                  "__devicesName_" + SystemInfo.deviceName +
                  "__devicesType_" + SystemInfo.deviceType +
                  "__memorySize_" + SystemInfo.systemMemorySize +
                  "__devicesSystem_" + SystemInfo.operatingSystem +
                  "__processorCount_" + SystemInfo.processorCount;
        // Subject and body are URL-escaped so that spaces and symbols survive in the mailto link
        // the platform opens.
        string mailto = string.Format("mailto:{0}?subject={1}&body={2}",
                                "support@game-studio.example",
                                WWW.EscapeURL(Application.productName),
                                WWW.EscapeURL(body));
        Application.OpenURL(mailto);
    }

    public void SetLang(string key)
    {
        LocalizationManager.SetLangKey(key);
        LangFile();
    }

    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    /// <summary>
    /// Each volume callback applies the slider value to the mixer, stores it, and writes the save
    /// file right away.
    /// </summary>
    public void VolumeMusic()
    {
        musicGroup.audioMixer.SetFloat("setMusic", musicSlider.value);
        PlayerSave.SetFloat("VolumeMusic", musicSlider.value);
        PlayerSaveFile.SaveFile();
    }

    public void VolumeSound()
    {
        soundGroup.audioMixer.SetFloat("setVolume", soundSlider.value);
        PlayerSave.SetFloat("VolumeSound", soundSlider.value);
        PlayerSaveFile.SaveFile();
    }

    public void VolumeEffect()
    {
        effectGroup.audioMixer.SetFloat("setEffect", effectSlider.value);
        PlayerSave.SetFloat("VolumeEffect", effectSlider.value);
        PlayerSaveFile.SaveFile();
    }

    public void SetNameInput()
    {
        // A name of one or two characters is not sent; instead the text turns red for 2 seconds
        // through RedName.
        if (inputName.text.Length >= 3)
        {
            NetworkAsync.Profile.ProfilePlayer.Set("Name", inputName.text);
        }
        else
            StartCoroutine(RedName());
    }

    public void ChangedName()
    {
         
    }
   
    IEnumerator RedName()
    {
        inputName.textComponent.color = Color.red;
        yield return new WaitForSeconds(2);
        inputName.textComponent.color = Color.white;
    }

    public void SetName(string _name)
    {  
        inputName.text = _name;
        // Also updates the name label held by the UIMenu singleton.
        UIMenu.instance.namePlayer.text = _name;
    }

    public void SetFps()
    {
        // Passes true as a third argument to PlayerSave.SetInt, whereas the volume setters call
        // PlayerSaveFile.SaveFile.
        PlayerSave.SetInt("30FPS", _fps.isOn ? 1 : 0, true);
    }

    public void SetNotification()
    {
        // Storage is inverted: a checked toggle saves 0 both locally and on the profile, and an
        // unchecked one saves 1.
        PlayerSave.SetInt("ResolutionPush", notification.isOn ? 0 : 1, true);
        NetworkAsync.Profile.ProfilePlayer.Set("push_resolution", (notification.isOn  ? 0 : 1).ToString());
    }

    public void SetNotificationInfo()
    {
        PlayerSave.SetInt("ResolutionPushInfo", notInfo.isOn ? 0 : 1, true);
        NetworkAsync.Profile.ProfilePlayer.Set("push_resolution_info", (notInfo.isOn ? 0 : 1).ToString());
    }

    /// <summary>
    /// Returns true when _char occurs at least once in _text.
    /// </summary>
    bool CheckChar(string _text, char _char)
    {
        int count = 0;
        for (int i = 0; i < _text.Length; i++)
        {
            if (_text[i] == _char)
                count++;
        }
        return count > 0 ? true : false;
    }

    void OnEnable()
    {
        // Subscribes each time the object is enabled, after which ValidateInput sees every typed
        // character.
        inputName.onValidateInput += ValidateInput;
    }

    /// <summary>
    /// Returning '\0' rejects the typed character; any other return value is inserted.
    /// </summary>
    public char ValidateInput(string text, int charIndex, char addedChar)
    {
        char newChar = addedChar;

        // Listed punctuation is always rejected. Space, '-' and '_' are rejected only when the
        // current text already contains them, so typing adds at most one of each; otherwise that
        // comparison falls back to '+', which is rejected anyway. Example: '-' typed into "ab-c"
        // returns '\0', and into "abc" returns '-'.
        if (newChar == '*' ||
            newChar == '!' ||
            newChar == '@' ||
            newChar == '#' ||
            newChar == '$' ||
            newChar == ';' ||
            newChar == ':' ||
            newChar == '%' ||
            newChar == '&' ||
            newChar == '^' ||
            newChar == '?' ||
            newChar == ',' ||
            newChar == '{' ||
            newChar == '=' ||
            newChar == '+' ||
            newChar == '(' ||
            newChar == ')' ||
            newChar == '}' ||
            newChar == '[' ||
            newChar == ']' ||
            newChar == '|' ||
            newChar == '/' ||
            newChar == '.' ||
            newChar == '"' ||
            newChar == '№' ||
            newChar == '<' ||
            newChar == '>' ||
            newChar == (CheckChar(inputName.text, ' ') ? ' ' : '+') ||
            newChar == (CheckChar(inputName.text, '-') ? '-' : '+') ||
            newChar == (CheckChar(inputName.text, '_') ? '_' : '+'))
            newChar = '\0';

        return newChar;
    }



}
