/*
 * Walks the player through a chain of main-menu tutorial steps. Each public method is a UI hook
 * that checks Tutorial.GetSave for its step key, and often requires BM_ControlConsole to be 1. It
 * then closes the previous arrow and message and opens the next one, pointing at a button or a
 * fixed offset. Start shows the first two steps after delays. CloseSave then schedules step 26
 * and, four seconds later, the info steps 28 to 31.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialMainMenu : MonoBehaviour {
    public static TutorialMainMenu instance;

    [SerializeField] private Transform buttonBlackmarcket;
    [SerializeField] private Transform buttonShipping;
    [SerializeField] private Transform buttonControl;
    [SerializeField] private Transform buttonCloseBM;
    [SerializeField] private Transform buttonBaseChange;
    [SerializeField] private Transform buttonInfo;
    [SerializeField] private Transform butoonTransInfo;

    void Awake() {
        instance = this;
    }

    /// <summary>
    /// A coroutine Start, which shows step 18 after 2 seconds and step 19 three seconds after that.
    /// </summary>
    IEnumerator Start() {
        yield return new WaitForSeconds(2f);

        if (Tutorial.GetSave("Tutorial_text_18")) {
            Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_18"), 3, "Tutorial_text_18");
        }

        yield return new WaitForSeconds(3f);

        if (Tutorial.GetSave("Tutorial_text_19")) {
            Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_19"), buttonBlackmarcket);
        }
    }

    public void CloseBlackMarcket() {
        if (Tutorial.GetSave("Tutorial_text_20")) {
            Tutorial.CloseArrow();
            Tutorial.Close("Tutorial_text_19");
            Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_20"), buttonControl);
        }
    }
    public void CloseBuyControl() {
        // Also requires the saved Tutorial_text_23 value to be 0.
        if (Tutorial.GetSave("Tutorial_text_21") && PlayerSave.GetInt("Tutorial_text_23") == 0) {
            Tutorial.CloseArrow();

            Tutorial.Close("Tutorial_text_20");
            Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_21"), buttonShipping);
        }
    }

    public void CloseShippingControl() {
        if (Tutorial.GetSave("Tutorial_text_22")) {
            Tutorial.CloseArrow();

            Tutorial.Close("Tutorial_text_21");
            Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_22"), buttonCloseBM);
        }
    }

    public void CloseBM() {
        // Both this step and CloseShippingControl check key 22; this one also requires the control
        // console to be bought.
        if (Tutorial.GetSave("Tutorial_text_22") && PlayerSave.GetInt("BM_ControlConsole") == 1) {
            Tutorial.CloseArrow();

            Tutorial.Close("Tutorial_text_22");
            Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_23"), buttonBaseChange);
        }
    }

    public void OpenChangeBase() {
        if (Tutorial.GetSave("Tutorial_text_23") && PlayerSave.GetInt("BM_ControlConsole") == 1) {
            Tutorial.CloseArrow();
            Tutorial.Close("Tutorial_text_23");
            Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_24"), PositionObject.instance.butWarehouse);
        }
    }
    public void CloseWarehouse() {
        if (Tutorial.GetSave("Tutorial_text_24") && PlayerSave.GetInt("BM_ControlConsole") == 1) {
            Tutorial.CloseArrow();

            // Closes without naming a step key, and the next message is placed by a numeric offset
            // instead of a target.
            Tutorial.Close();
            Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_27"), -175f);
        }
    }

    public void InstalControl() {
        if (Tutorial.GetSave("Tutorial_text_24") && PlayerSave.GetInt("BM_ControlConsole") == 1) {
            Tutorial.CloseArrow();

            Tutorial.Close("Tutorial_text_24");
            Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_25"), PositionObject.instance.butSave);

            // Saves TutInstalControl, which CloseSave requires before it will advance.
            PlayerSave.SetInt("TutInstalControl", 1);
            PlayerSave.Save();

        }
    }

    public void CloseChangeBase() {

    }

    public void CloseSave() {
        if (Tutorial.GetSave("Tutorial_text_25") && PlayerSave.GetInt("BM_ControlConsole") == 1 && PlayerSave.GetInt("TutInstalControl") == 1) {
            Tutorial.CloseArrow();

            Tutorial.Close("Tutorial_text_25");

            // Invoke looks the method up by its string name, so renaming _CloseSave would silently
            // stop this step.
            Invoke("_CloseSave", 1.0f);

        }
    }

    void _CloseSave() {
        Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_26"), 4, "Tutorial_text_26");
        PlayerSave.Save();

        StartCoroutine(_OpenInfo());
    }

    /// <summary>
    /// Leaves step 26 on screen for 4 seconds before the info-button step.
    /// </summary>
    IEnumerator _OpenInfo() {
        yield return new WaitForSeconds(4f);

        OpenInfo();
    }

    public void OpenInfo() {

        if (Tutorial.GetSave("Tutorial_text_28")) {
            Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_28"), buttonInfo);
        }
    }

    public void OpenInfoPanel() {
        if (Tutorial.GetSave("Tutorial_text_29")) {
            Tutorial.CloseArrow();
            Tutorial.Close("Tutorial_text_28");
            Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_29"), butoonTransInfo);
        }
    }

    public void StartInfoTrans() {
        if (Tutorial.GetSave("Tutorial_text_30")) {
            Tutorial.CloseArrow();
            Tutorial.Close("Tutorial_text_29");
            Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_30"), -175f);
        }
    }

    public void EndInfoTrans() {
        if (Tutorial.GetSave("Tutorial_text_31")) {
            Tutorial.CloseArrow();
            Tutorial.Close("Tutorial_text_30");
            Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_31"), -175f);
        }
    }

    public void FinishTrans() {
        // Uses the same key check as EndInfoTrans, but only closes step 31.
        if (Tutorial.GetSave("Tutorial_text_31")) {
            Tutorial.CloseArrow();
            Tutorial.Close("Tutorial_text_31");
        }
    }
}
