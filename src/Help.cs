using UnityEngine;

/// <summary>
/// Help screen: a menu of titles, each title a set of pages. Open shows the menu (from the
/// settings); OpenTitleMenu jumps to one page of one title (from the help buttons in the game,
/// MainMenu.OpenHelpSubTitle then OpenHelpTitle). The pages carry their own texts.
/// </summary>
public class Help : MonoBehaviour
{
    public static Help instance;

    [System.Serializable]
    public class Title
    {
        public GameObject panel;
        public GameObject[] pages = new GameObject[0];
    }

    public GameObject panel;
    public GameObject menu;
    public Title[] titles = new Title[0];

    void Awake()
    {
        instance = this;
    }

    public void Open()
    {
        panel.SetActive(true);
        if (menu != null)
            menu.SetActive(true);
        ShowTitle(-1, -1);
    }

    public void OpenTitleMenu(int subtitle, int title)
    {
        panel.SetActive(true);
        if (menu != null)
            menu.SetActive(false);
        ShowTitle(title, subtitle);
    }

    /// <summary>Shows only title `title` and its page `page`; -1 hides them all.</summary>
    private void ShowTitle(int title, int page)
    {
        for (int t = 0; t < titles.Length; t++)
        {
            if (titles[t].panel != null)
                titles[t].panel.SetActive(t == title);
            for (int p = 0; p < titles[t].pages.Length; p++)
            {
                if (titles[t].pages[p] != null)
                    titles[t].pages[p].SetActive(t == title && p == page);
            }
        }
    }
}
