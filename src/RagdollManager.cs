using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Ragdoll control: Start collects the Rigidbodies of the listed objects and makes them kinematic,
/// and StartRagdoll hands them back to physics. DragBody pulls one body toward a transform through
/// a spring joint on a helper object. AddForce pushes the first listed body.
/// </summary>
public class RagdollManager : MonoBehaviour
{
    [SerializeField]
    private GameObject[] list;

    public bool attachToCenterOfMass = false;

    [SerializeField]
    private EnemyTriggerAction triggerAction;

    private SpringJoint springJoint;
    public float maxDistance = 100f;
    public float spring = 50f;
    public float damper = 5f;
    public float drag = 10f;
    public float angularDrag = 5f;
    public float distance = 0.2f;

    private List<Rigidbody> rb = new List<Rigidbody>();

    void Start()
    {
        // Order follows list, so rb[0] is the first listed object; an entry without a Rigidbody
        // adds null and the loop below throws.
        for (int i = 0; i < list.Length; i++)
        {
            rb.Add(list[i].GetComponent<Rigidbody>());
        }

        for (int i = 0; i < rb.Count; i++)
        {
            rb[i].isKinematic = true;
        }
    }

    public void StartRagdoll()
    {
        for (int i = 0; i < rb.Count; i++)
        {
            rb[i].isKinematic = false;
        }
    }

    public void DragBody(Transform pos, Rigidbody _rb)
    {
        // The helper object and its joint are created on the first call and reused afterwards; the
        // helper's kinematic Rigidbody keeps the joint's own end fixed where it is placed.
        if (!springJoint)
        {
            GameObject go = new GameObject("Rigidbody dragger");
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.isKinematic = true;
            springJoint = go.AddComponent<SpringJoint>();
        }
        springJoint.transform.position = pos.position;
        if (attachToCenterOfMass)
        {
        }
        else
        {
            springJoint.anchor = Vector3.zero;
        }

        springJoint.spring = spring;
        springJoint.damper = damper;
        // The joint's maxDistance is taken from distance, 0.2 by default.
        springJoint.maxDistance = distance;
        springJoint.connectedBody = _rb;

        StartCoroutine(DragObject());
    }

    IEnumerator DragObject()
    {
        // Replaces the dragged body's drag and angularDrag with this component's values; the
        // coroutine ends after one frame.
        var oldDrag = springJoint.connectedBody.drag;
        var oldAngularDrag = springJoint.connectedBody.angularDrag;
        springJoint.connectedBody.drag = drag;
        springJoint.connectedBody.angularDrag = angularDrag;

        yield return null;
    }

    public void AddForce(Vector3 _vector)
    {
        // Needs Start to have run with a non-empty list.
        rb[0].AddForce(_vector);
    }
}
