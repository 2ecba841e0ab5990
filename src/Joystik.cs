/*
 * Turns pointer drags on an on-screen stick into a movement vector that is rotated by the main
 * camera's yaw, and falls back to the raw Horizontal and Vertical axes when the stick is idle.
 * OnDrag fills inputVector and moves the knob image. OnPointerUp starts a short timer, and Update
 * resets the stick once the timer runs out. Other scripts read the shared static instance through
 * InputJoystik, Speed and VectorMove. While the camera follows the player, each move and release
 * also signals PlayerAnimator.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
 
public class Joystik : MonoBehaviour, IDragHandler,IPointerUpHandler,IPointerDownHandler
{
 public Image bgCircle;
 public Image joystikImg;
 private Vector3 inputVector;
 public static Joystik instance;
 private int idTouch;
 private int staticJoystic;
 public Image bgImage;
 private Vector2 dataPos;
 private bool upFinger;
 private float timer;

 /// <summary>
 /// When staticJoystic is 1, the circle stays hidden until a press places it; otherwise it is
 /// always shown and bgImage is disabled.
 /// </summary>
 private void Awake() {
  instance = this;
  if(staticJoystic == 1){
   bgCircle.gameObject.SetActive(false);
   bgImage.enabled = true;
  }
  else{
   bgCircle.gameObject.SetActive(true);
   bgImage.enabled = false;
  }
 }
 
 public virtual void OnDrag(PointerEventData dat)
 {
  Vector2 pos;
  if (RectTransformUtility.ScreenPointToLocalPointInRectangle(bgCircle.rectTransform, dat.position,
   dat.pressEventCamera, out pos))
  {
   // Dividing by the rect size gives a fraction of the circle; for example, 50 on a 200-wide
   // circle gives 0.25, which the next line doubles to 0.5.
   pos.x = (pos.x / bgCircle.rectTransform.sizeDelta.x);
   pos.y = (pos.y / bgCircle.rectTransform.sizeDelta.y);
 
   // The move vector is turned by the camera's yaw, so pushing up moves the player away from the
   // camera; the knob vector is not turned, so the knob follows the finger on screen.
   inputVector = Quaternion.Euler(0, Camera.main.transform.eulerAngles.y, 0) * new Vector3(pos.x * 2, 0, pos.y * 2);
   Vector3 knobVector = new Vector3(pos.x * 2, 0, pos.y * 2);
   inputVector = (inputVector.magnitude > 1.0f) ? inputVector.normalized : inputVector;
   knobVector = (knobVector.magnitude > 1.0f) ? knobVector.normalized : knobVector;

   // Because the vector is capped at length 1, the knob moves at most a third of the circle's size
   // from its anchor.
   joystikImg.rectTransform.anchoredPosition = new Vector3(knobVector.x *
     (bgCircle.rectTransform.sizeDelta.x / 3), knobVector.z *
    (bgCircle.rectTransform.sizeDelta.y / 3));

   if(FallowCamera.instance.target == PlayerController.instance.transform){
    PlayerAnimator.instance.Move();
   }
   Trajectory.instance.buttonClick = true;
  }
  // Clearing upFinger here cancels a pending reset when the finger drags again within 0.1 s of a
  // release.
  upFinger = false;
 }

 public virtual void OnPointerDown(PointerEventData dat)
 {
  OnDrag(dat);
  if(staticJoystic == 1){
   // In placed mode, the circle and the knob jump to the touch point, and the input starts from
   // zero.
   dataPos = new Vector2(Input.mousePosition.x,Input.mousePosition.y);
   bgCircle.rectTransform.position = dataPos;
   joystikImg.rectTransform.position = dataPos;
   inputVector = Vector3.zero;
   bgCircle.gameObject.SetActive(true);
   
   Trajectory.instance.buttonClick = true;

   upFinger = false;
  }
 }
 public virtual void OnPointerUp(PointerEventData dat)
 {
  timer = 0.1f;
  upFinger = true;
 }
 public float Horizontal()
 {
  // A zero joystick axis falls back to the keyboard axis.
  if (inputVector.x != 0) return inputVector.x; else return Input.GetAxisRaw("Horizontal");
 }
 public float Vertical()
 {
  if (inputVector.z != 0) return inputVector.z; else return Input.GetAxisRaw("Vertical");
 }

 public static Vector3 InputJoystik(bool deadZone = false){
  Vector3 inputjoy = Vector3.zero;
  if(!deadZone){
   inputjoy.x = instance.Horizontal();
   inputjoy.z = instance.Vertical();
  }else{
   // With deadZone set, the stick must be pushed past half its range, and keyboard input is
   // ignored while the stick is idle.
   if(instance.inputVector.magnitude > 0.5f){
    inputjoy.x = instance.Horizontal();
    inputjoy.z = instance.Vertical();
   }
  }

  if(inputjoy.magnitude > 1){
   inputjoy.Normalize();
  }

  return inputjoy;
 }

 private void Update() {
  if(upFinger){
   timer -= Time.deltaTime;
   // The stick resets only after 0.1 s have passed since the finger was lifted.
   if(timer < 0){
    inputVector = Vector3.zero;
    upFinger = false;
    joystikImg.rectTransform.anchoredPosition = Vector3.zero;
    if(staticJoystic == 1){
     bgCircle.gameObject.SetActive(false);
    }

    if(FallowCamera.instance.target == PlayerController.instance.transform){
     PlayerAnimator.instance.Move();
     PlayerAnimator.instance.TimeAnimator();
    }
    Trajectory.instance.buttonClick = false;
   }
  }
  if(Application.isEditor){
   if(Input.GetKey("w") || Input.GetKey("s") || Input.GetKey("a") || Input.GetKey("d")){
    if(FallowCamera.instance.target == PlayerController.instance.transform){
     PlayerAnimator.instance.Move();
    }
   }
   if(Input.GetKeyUp("w") || Input.GetKeyUp("s") || Input.GetKeyUp("a") || Input.GetKeyUp("d")){
    if(FallowCamera.instance.target == PlayerController.instance.transform){
     PlayerAnimator.instance.Move();
     PlayerAnimator.instance.TimeAnimator();
    }
   }
  }
 }

 public static float Speed(){
  if(instance.inputVector != Vector3.zero){
   return instance.inputVector.magnitude;
  }else{
   // Keyboard axes are not normalized, so a diagonal such as (1, 0, 1) gives a speed of about
   // 1.414.
   return new Vector3(Input.GetAxisRaw("Horizontal"),0f,Input.GetAxisRaw("Vertical")).magnitude;
  }
 }
 public static Vector3 VectorMove(){
  if(instance.inputVector.x != 0){
   return instance.inputVector;
  }else{
   return new Vector3(Input.GetAxisRaw("Horizontal"),0f,Input.GetAxisRaw("Vertical"));
  }
 }
}
