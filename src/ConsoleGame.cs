/*
 * Debug console handler: EndInput splits the input field's text on spaces and runs "add
 * inventory_menu <id> <count>" or "add card <a> <b> [true]". It reports each result in the status
 * text, which a coroutine sets back to "Ready!" two seconds later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ConsoleGame : MonoBehaviour {

    public InputField _input;
    public Text status;

    void Start ()
    {
        Status("Ready!");
        StartCoroutine(_Stat());
    }

    public void EndInput()
    {
        if (_input.text != string.Empty)
        {
            // Contains matches "add" anywhere, so the first-token check below still decides; input
            // such as "readd x" ends in the "bad command add" branch.
            bool isAdd = _input.text.Contains("add");
            if (isAdd)
            {
                string[] values = _input.text.Split(' ');

                if (values[0] == "add")
                {
                    if (values[1] == "inventory_menu")
                    {
                        // Item ids must be 5 or 6 characters long; the count token goes through
                        // int.Parse, which throws FormatException on non-numeric text.
                        if (values[2].Length == 6 || values[2].Length == 5)
                        {
                            MainMenu.instance.inventary.CreateItem(values[2], int.Parse(values[3])); ;
                            Status("Ok!");
                        }
                        else
                        {
                            Status("Error: bad command Item");
                        }
                    }
                    else if(values[1] == "card")
                    {
                        // The optional fifth token sets the last argument only when it is exactly
                        // "true"; with four tokens it is false.
                        DrawningCard.instance.TypeCreate(int.Parse(values[2]), int.Parse(values[3]), (values.Length == 5 ? values[4] == "true" : false));
                        Status("Ok!");
                    }
                    else
                    {
                        Status("Error: bad command " + values[1]);
                    }
                }
                else
                {
                    Status("Error: bad command add");
                }
            }
            else
            {
                Status("Error: unknown command");
            }
        }
        else
        {
            Status("Error: unknown command");
        }
        // Every input, valid or not, schedules the status to return to "Ready!" after two seconds.
        StartCoroutine(_Stat());
    }
    void Status(string message)
    {
        status.text = "Status: " + message;
    }

    IEnumerator _Stat()
    {
        yield return new WaitForSeconds(2);
        Status("Ready!");
    }
}
