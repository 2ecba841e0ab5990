/*
 * Lets a player move and resize an on-screen UI button, and keeps its layout in PlayerSave under
 * keys built from nameButton. On start, GetPosition loads the saved anchored position and scale.
 * When no default exists yet, it first records the scene layout as the default. GetPositionDefault
 * copies the default keys over the live keys and reapplies them. While setting is true, pointer
 * down hands the RectTransform to ScaleButton, dragging moves it, and pointer up saves it. In Game
 * or TestBase mode the component disables itself after loading.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ButtonPosition : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
	RectTransform _transform;
	[HideInInspector]
	public bool setting;
	Image img;
	[SerializeField]
	string nameButton;
	/// <summary>
	/// Chooses how OnDrag turns the pointer position into an anchored position.
	/// </summary>
	public bool left = true;
	void Start () {
		GetPosition ();
	}

	public void SetPosition(){
		if (img == null) {
			img = GetComponent<Image> ();
		} 
		if (_transform == null) {
			_transform = GetComponent<RectTransform>();
		}
		print ("set position");
		// Live keys are nameButton plus "position.x" and so on; the same keys with a "def" prefix
		// hold the default layout.
		PlayerSave.SetFloat (nameButton + "position.x", _transform.anchoredPosition.x, false);
		PlayerSave.SetFloat (nameButton + "position.y", _transform.anchoredPosition.y, false);
		PlayerSave.SetFloat (nameButton + "scale.x", transform.localScale.x, false);
		PlayerSave.SetFloat (nameButton + "scale.y", _transform.localScale.y, false);
	
	}

	public void SetPositionDefault(){
		if (img == null) {
			img = GetComponent<Image> ();
		} 
		if (_transform == null) {
			_transform = GetComponent<RectTransform>();
		}
		PlayerSave.SetFloat ("def" + nameButton + "position.x", _transform.anchoredPosition.x, false);
		PlayerSave.SetFloat ("def" + nameButton + "position.y", _transform.anchoredPosition.y, false);
		PlayerSave.SetFloat ("def" + nameButton + "scale.x", transform.localScale.x, false);
		PlayerSave.SetFloat ("def" + nameButton + "scale.y", _transform.localScale.y, false);
		print ("set position default");
	}

	public void GetPositionDefault(){
		PlayerSave.SetFloat (nameButton + "position.x", PlayerSave.GetFloat ("def" + nameButton + "position.x", false), false);
		PlayerSave.SetFloat (nameButton + "position.y", PlayerSave.GetFloat ("def" + nameButton + "position.y", false), false);
		PlayerSave.SetFloat (nameButton + "scale.x", PlayerSave.GetFloat ("def" + nameButton + "scale.x", false), false);
		PlayerSave.SetFloat (nameButton + "scale.y", PlayerSave.GetFloat ("def" + nameButton + "scale.y", false), false);
		GetPosition ();

	}
		

	public void GetPosition(){
		if (img == null) {
			img = GetComponent<Image> ();
		}
		if (_transform == null){
			_transform = GetComponent<RectTransform>();
		}
		// A stored default scale of 0 is treated as no default yet, so the current scene
		// placement is saved as the default and copied into the live keys.
		if (PlayerSave.GetFloat ("def" + nameButton + "scale.x", false) == 0) {
			SetPositionDefault ();
			GetPositionDefault ();
		}
		_transform.anchoredPosition = new Vector3 (PlayerSave.GetFloat (nameButton + "position.x", false), PlayerSave.GetFloat (nameButton + "position.y", false), 0);
		// The z scale is written as 0, not 1.
		_transform.localScale = new Vector3 (PlayerSave.GetFloat (nameButton + "scale.x", false), PlayerSave.GetFloat (nameButton + "scale.y", false), 0);
		if (nameButton == "Attack") {
			print ("Get pos");
		}
		if(ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase)
         {
			this.enabled = false;
		}
	}


	public  void OnPointerDown(PointerEventData eventData){
		if (setting) {
			// Passes the saved x scale, which is the value stored at the last pointer up or load.
			ScaleButton.instance.SetObjScale (_transform, PlayerSave.GetFloat (nameButton + "scale.x",false));
		
		}

	}

	public  void OnPointerUp(PointerEventData eventData)
	{

		if (setting) {
			SetPosition ();
		}
	}

	public void OnDrag(PointerEventData eventData){
		if (setting) {
			if (!left) {
				float fromRight = Screen.width - Input.mousePosition.x;
				// This reduces to mouse x minus Screen.width: with width 1920 and mouse x 1800,
				// fromRight is 120 and x is 120 - 240 = -120.
				float x = fromRight - (Screen.width - Input.mousePosition.x) * 2f;
				// Both branches divide by the scaleFactor of the SizeContent found three parents
				// up, so this hierarchy depth must hold.
				_transform.anchoredPosition = new Vector2 (x, Input.mousePosition.y) / transform.parent.transform.parent.transform.parent.GetComponent<SizeContent>().scaleFactor;
			} else {
				_transform.anchoredPosition = eventData.position / transform.parent.transform.parent.transform.parent.GetComponent<SizeContent>().scaleFactor;
			}
		}
	}
}
