/*
 * Shows a tooltip panel on a long press. Pressing starts a 1.3-second timer, and if the pointer is
 * still held when it ends, the panel gets localized text, is resized to its text height and is
 * placed beside the press point. Releasing the mouse clears the click flag and closes the panel,
 * whether the release is caught in Update, in OnPointerUp or 0.2 seconds later while the market is
 * being dragged.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class CallReference : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
	public enum Type{Item, Drawning, ItemBankAlliance}
	
	private float timer;
	
	public int id = -1;
	
	[HideInInspector]
	public bool click;
	
	[HideInInspector]
	public string score_bank;
	
	Vector2 datPos;
	
	[SerializeField]
	Type _type;
	
	public virtual void OnPointerDown(PointerEventData dat)
	{
		click = true;
		
		StartCoroutine(StartClick());
		
		datPos = dat.position;
	}
	
	public virtual void OnPointerUp(PointerEventData dat)
	{
		if (!Input.GetMouseButton(0))
		{
			click = false;
			
			if(BlackMarcket.instance != null)
				BlackMarcket.instance.panelReference.gameObject.GetComponent<AnimationMenu>().Close();
		}

		StartCoroutine(_Up());
	}
	
	IEnumerator _Up()
	{
		yield return new WaitForSeconds(0.2f);
		
		if (BlackMarcket.instance != null && BlackMarcket.instance.drag)
		{
			click = false;
			
			if(BlackMarcket.instance != null)
				BlackMarcket.instance.panelReference.gameObject.GetComponent<AnimationMenu>().Close();
		}
	}
	
	void Update()
	{
	        if (Input.GetMouseButtonUp(0))
		{
			if(click)
			{
				click = false;
				
				if(BlackMarcket.instance != null)
					BlackMarcket.instance.panelReference.gameObject.GetComponent<AnimationMenu>().Close();
			}
		}
	}

    IEnumerator StartClick()
	{
		yield return new WaitForSeconds(1.3f);
		
		// A release during the wait clears click, so the tooltip never opens; an id of -1 marks an
		// element with no tooltip.
		if(!click || id == -1)
			yield break;
		
		if(BlackMarcket.instance != null)
		{
			string word_text = string.Empty;
			
			if(_type != Type.ItemBankAlliance)
			{
				word_text = LocalizationManager.GetWord(_type == Type.Item ? ("Reference_" + id) : ("Desc_Features_" + id));
			}
			else
			{
				word_text = LocalizationManager.GetWord("ScoreBank") + ": " + score_bank;
			}
			
			BlackMarcket.instance.panelReference.GetComponentInChildren<Text>().text = word_text;
			
			BlackMarcket.instance.panelReference.gameObject.SetActive(true);
		}
		
		// Waiting one frame lets the layout size the text before its height is read.
		yield return new WaitForEndOfFrame();
		
		float width = BlackMarcket.instance.panelReference.GetComponent<RectTransform>().sizeDelta.x;
		float height = BlackMarcket.instance.panelReference.Find("Text").transform.GetComponent<RectTransform>().sizeDelta.y + 15;
		
		if(BlackMarcket.instance != null)
			BlackMarcket.instance.panelReference.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
		
		float offsetY = 0;
		float offsetX = -250;
		
		// The vertical offset applies only when half the panel would cross a screen edge; e.g.
		// height 200 pressed 40 pixels below the top gives 40 - 100 + 10 = -50, moving the panel
		// down.
		if(datPos.y > Screen.height/2)
		{
			if(height / 2 > Screen.height - datPos.y)
			{
				offsetY = Screen.height - datPos.y - height / 2 + 10;
			}
		}
		else
		{
			if(height / 2 > datPos.y)
			{
				offsetY = height/2 - datPos.y + 10;
			}
		}
		
		// The panel is placed 250 pixels toward the horizontal centre of the screen.
		if(datPos.x > Screen.width / 2)
		{
			offsetX = -250;
		}
		else
		{
			offsetX = 250;
		}
		
		if(BlackMarcket.instance != null)
			BlackMarcket.instance.panelReference.position = datPos + SetOffset(offsetX, offsetY);
		
		
	}	
	
	Vector2 SetOffset(float x, float y)
	{
		return new Vector2(x, y);
	}
}
