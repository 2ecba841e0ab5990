using UnityEngine;

public class EffectSmooth : MonoBehaviour {
    Projector _projector;
    float size;
    [SerializeField] float speed = 1f;

    void Start(){
        _projector = GetComponent<Projector>();
    }

    /// <summary>
    /// The projector size restarts from 0 on every call; Update then moves it toward the target
    /// `size` each frame.
    /// </summary>
    public void Set(bool _open, float _size){
        if (_projector != null) _projector.orthographicSize = 0;
        if(_open){
            size = _size;
            AudioManager.Play("OpenThrow");
        } else {
            size = 0f;
        }
    }

    void Update() {
        _projector.orthographicSize = Lerp(_projector.orthographicSize, size, Time.deltaTime * speed);
    }

    /// <summary>
    /// Not a standard lerp: each call steps `a` by `b * t` toward `b`, stopping at `b`, so the step
    /// size scales with the target, not with the remaining distance.
    /// </summary>
    float Lerp(float a, float b, float t){
        if (a > b){
            a = Mathf.Max(a - Mathf.Abs(b * t), b);
        }
        if (a < b){
            a = Mathf.Min(a + Mathf.Abs(b * t), b);
        }
        if (a == b){
            return a;
        }
        return a;
    }
}
