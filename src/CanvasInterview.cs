/*
 * Runs a one-question star-rating feedback panel. Set fills the localized texts, clears the stars
 * and shows the star panel. SetRaiting lights stars up to the tapped one. Ok switches to the
 * thank-you panel, marks the question answered and starts SendRating, which posts the id and
 * rating, then closes and destroys the panel. Close only sends an analytics event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class CanvasInterview : MonoBehaviour
{

	[SerializeField]
	Color defaultColor;
	[SerializeField]
	Color clickedColor;
	[SerializeField]
	Text textLabel;
	[SerializeField]
	Text textQuestion;
	[SerializeField]
	Text textThank;

	[SerializeField]
	Image[] buttons;

	int raiting;
	int questionId;

	[SerializeField]
	GameObject panelStar;
	[SerializeField]
	GameObject panelThanck;
	[SerializeField]
	GameObject buttonOk;
	[SerializeField]
	AnimationMenu close;

	public void Set(int idQuestion)
	{
		textQuestion.text = LocalizationManager.GetWord("Feedback_" + idQuestion);
		textLabel.text = LocalizationManager.GetWord("LabelQuestion");
		SetColor(defaultColor);
		questionId = idQuestion;
		panelStar.SetActive(true);
		panelThanck.SetActive(false);
		textThank.text = LocalizationManager.GetWord("ThankYou");
		Analytics.CustomEvent("Feedback: Open panel", new Dictionary<string, object>());
	}

	void SetColor(Color _color)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].color = _color;
		}
	}

	public void SetRaiting(int value)
	{
		// Clearing first lets a lower choice turn off stars lit by an earlier higher choice.
		SetColor(defaultColor);
		// value is a zero-based button index: tapping buttons[2] stores rating 3 and colors
		// buttons 0 to 2, so value must stay below buttons.Length.
		raiting = value+1;
		for (int i = 0; i < value+1; i++)
		{
			buttons[i].color = clickedColor;
		}
	}

	public void Ok()
	{
		Analytics.CustomEvent("Feedback: yes", new Dictionary<string, object>());
		panelStar.SetActive(false);
		panelThanck.SetActive(true);
		StartCoroutine(SendRating());
		buttonOk.SetActive(false);
		// Interview reads this key and only shows questions whose value is still 0.
		PlayerSave.SetInt("Feedback_"+questionId, 1, true);
		AudioManager.Play("Button");
	}

	System.Collections.IEnumerator SendRating()
	{
		WWWForm form = new WWWForm();
		form.AddField("id", questionId);
		form.AddField("Raiting", raiting);
		WWW hs_post = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Statistics/setFeedback.php?", form);

		yield return hs_post;

		// A failed request is only logged; the closing steps below run either way.
		bool sent = (hs_post.error == null) ? true : false;

		MyDebug.Log((!sent) ? "There was an error quastion raiting: " + hs_post.error : "Done! Quastion");

		yield return new WaitForSeconds(2.5f);

		close.Close();

		// The one-second wait before Destroy leaves time for the close animation.
		yield return new WaitForSeconds(1);

		Destroy(gameObject);
	}

	public void Close()
	{
		Analytics.CustomEvent("Feedback: no", new Dictionary<string, object>());
	}

}
