/*
 * Spawns the feedback panel after startup. The first Start only sets firstOpen. A later one waits
 * two seconds, picks a random id from 0 to 8, and shows it if unanswered.
 */
using UnityEngine;
using System.Collections;

public class Interview: MonoBehaviour {


	public static bool firstOpen = false;
	public static bool once;

	IEnumerator Start()
	{
		if (firstOpen && !once)
		{
			yield return new WaitForSeconds(2f);
			int id = Random.Range(0, 9);
			if (PlayerSave.GetInt("Feedback_" + id, false) == 0)
			{
				GameObject itemQuestion = Instantiate(Resources.Load("UI/CanvasInterview")) as GameObject;
				itemQuestion.GetComponent<CanvasInterview>().Set(id);
				// Only set when a panel spawns, so an answered id lets a later Start try again.
				once = true;
			}
		}
		firstOpen = true;
	}

}
