/*
 * Runs a placeable base object while the base is being edited. Active opens or closes its
 * placement preview and turns its own colliders, nav obstacle and optional parent rigidbody off
 * while the preview shows. Trigger events count only in ChangeBase mode, and only while the
 * preview image is visible or when there is none. They tint the preview green or red, and SetColor
 * copies the tint into saved: red means the spot cannot be kept. Ordinary objects go red when they
 * touch obstacles, other object buttons or, for guns, teleport zones. Camera objects work the
 * other way and go green only while touching an obstacle.
 */
using System;
using UnityEngine;

public class ObjectImgPosition : MonoBehaviour
{
    [SerializeField]
    private bool ghost = false;
    [SerializeField]
    private GameObject img = default;
    public BoxCollider colliderButton;
    [SerializeField]
    private MeshRenderer[] _meshs;
    private Renderer _renderer;
    public MeshRenderer _meshBox;
    [HideInInspector]
    public bool floor = false;
    /// <summary>
    /// Groups every kind of collider that must be off while the preview is open.
    /// </summary>
    [Serializable]
    public class ColliderObj
    {
        public BoxCollider[] box;
        public MeshCollider[] mesh;
        public CapsuleCollider[] capsule;
        public UnityEngine.AI.NavMeshObstacle navMesh;
    }
    [SerializeField]
    private ColliderObj colliders = default;

    [SerializeField]
    private bool rb = default;
    public bool gun = false, electro = false, generator = false;

    public FieldOfView field;

    [HideInInspector]
    public bool posCamera;

    [Space(15), Header("Camera")]
    public bool _camera = false;
    public Transform rayWall;
    [SerializeField]
    private LayerMask layerWall = default;
    [HideInInspector]
    public Vector3 posWhite, posGreen, posBlue, posRed;
    float white, green, blue, red;
    [HideInInspector]
    public bool saved = true;

    /// <summary>
    /// Stays true until the first SetColor call. That call changes no material, so the first tint
    /// request has no visible effect.
    /// </summary>
    private bool firstCreate = true;

    public Color _green, _red;

    private void Start()
    {
        floor = true;
        // Ghost objects keep their preview and do not register. Others hide the preview and box
        // mesh, then register with the game controller.
        if (!ghost)
        {
            img.SetActive(false);
            _meshBox.enabled = false;
            ControlGame.instance.SetObjImgPos(this);
        }
    }

    public void Active(bool _open)
    {
        if (ghost)
        {
            // Ghost cameras start red because they need an obstacle contact, while other objects
            // start green. SetColor still forces red when floor is false.
            SetColor(_camera == false ? _green : _red);
        }
        else SetColor(_green);

        if (img != null)
        {
            img.SetActive(_open);
        }

        // The renderer is looked up once and cached. From then on SetColor tints it instead of the
        // mesh list.
        if (_renderer == null && img != null)
            _renderer = img.GetComponent<Renderer>();

        // Colliders are off while the preview is open and back on when it closes.
        for (int a = 0; a < colliders.box.Length; a++)
        {
            colliders.box[a].enabled = !_open;
        }
        for (int a = 0; a < colliders.mesh.Length; a++)
        {
            colliders.mesh[a].enabled = !_open;
        }
        for (int a = 0; a < colliders.capsule.Length; a++)
        {
            colliders.capsule[a].enabled = !_open;
        }
        if (colliders.navMesh != null)
            colliders.navMesh.enabled = !_open;

        // Each open or close resets saved to true, whatever a floor flag left from before made
        // SetColor set, except on a ghost camera, which stays blocked until it touches an obstacle.
        saved = !(ghost && _camera);

        // With rb set, the parent's body is kinematic while open, so physics does not move it
        // during placement. A parent transform is needed in that case.
        if (rb)
            if (transform.parent.GetComponent<Rigidbody>() != null)
                transform.parent.GetComponent<Rigidbody>().isKinematic = _open;
    }

    public void SetColor(Color _color)
    {
        // An object off the floor always gets red, whatever color was asked for.
        _color = floor ? _color : _red;
        // The else belongs to the inner if. After the first call the cached renderer is tinted if
        // there is one; otherwise every mesh in _meshs is tinted.
        if (!firstCreate)
            if (_renderer != null)
                _renderer.material.SetColor("_TintColor", _color);
            else
            {
                for (int a = 0; a < _meshs.Length; a++)
                {
                    _meshs[a].material.SetColor("_TintColor", _color);
                }
            }
        firstCreate = false;
        // saved follows the final color, so any red tint marks the spot as not savable.
        saved = _color == _red ? false : true;
    }

    private void OnTriggerStay(Collider other)
    {
        // Outside ChangeBase mode, trigger events do nothing.
        if (ControlGame._typeGame != ControlGame.TypeGame.ChangeBase)
            return;
        if (img != null)
        {
            if (img.activeSelf == true)
            {
                TrStay(other);
            }
        }
        else
        {
            TrStay(other);
        }
    }

    /// <summary>
    /// Runs on every physics step of an overlap, so red is applied again while contact lasts, even
    /// if another collider's exit has just turned it green.
    /// </summary>
    void TrStay(Collider other)
    {
        if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase && _camera == false)
        {
            if (other.gameObject.CompareTag("Obstacle") || other.gameObject.CompareTag("ButtonObj"))
            {
                SetColor(_red);
            }
        }
        // Guns must also stay clear of teleport zones.
        if (gun && ControlGame._typeGame == ControlGame.TypeGame.ChangeBase && _camera == false)
            if (other.gameObject.CompareTag("TeleportZone"))
                SetColor(_red);
    }

    void OnTriggerEnter(Collider other)
    {
        if (ControlGame._typeGame != ControlGame.TypeGame.ChangeBase)
            return;
        if (img != null)
        {
            if (img.activeSelf == true)
            {
                TrEnter(other);
            }
        }
        else
        {
            TrEnter(other);
        }
    }

    void TrEnter(Collider other)
    {
        // Cameras turn green on entering an obstacle, the opposite of ordinary objects.
        if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase && _camera)
        {
            if (other.gameObject.CompareTag("Obstacle"))
                SetColor(_green);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (ControlGame._typeGame != ControlGame.TypeGame.ChangeBase)
            return;
        if (img != null)
        {
            if (img.activeSelf == true)
            {
                TrExit(other);
            }
        }
        else
        {
            TrExit(other);
        }
    }

    /// <summary>
    /// Exit undoes the enter or stay color: ordinary objects go back to green, and cameras go red
    /// once they leave the obstacle.
    /// </summary>
    void TrExit(Collider other)
    {
        if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase && _camera == false)
        {
            if (other.gameObject.CompareTag("Obstacle") || other.gameObject.CompareTag("ButtonObj"))
            {
                SetColor(_green);
            }
        }
        if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase && _camera)
        {
            if (other.gameObject.CompareTag("Obstacle"))
                SetColor(_red);
        }
        if (gun && ControlGame._typeGame == ControlGame.TypeGame.ChangeBase && _camera == false)
            if (other.gameObject.CompareTag("TeleportZone"))
                SetColor(_green);
    }
}
