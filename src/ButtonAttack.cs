/*
 * World-space marker that SetStart parents, positions and binds to a camera. Update reads that
 * camera, so SetStart has to run first. Each frame the marker turns toward the camera with roll
 * cleared, and hides its image when any collider lies on the line from 0.1 units ahead of it to
 * the camera.
 */
using UnityEngine;

public class ButtonAttack : MonoBehaviour {
    [HideInInspector]public string id;
    Camera cam;
    [SerializeField]private GameObject img;

    public void SetStart(Transform parent, Vector3 pos, Camera _camera){
        transform.SetParent(parent);
        transform.position = pos;
        cam = _camera;
    }

    public void Open(){
        print("Open");
    }

    void Update(){
        transform.LookAt(cam.transform.position);
        transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, 0);
        img.SetActive(!Physics.Linecast(transform.position + transform.forward * 0.1f, cam.transform.position));
    }
}
