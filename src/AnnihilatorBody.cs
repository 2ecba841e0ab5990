using UnityEngine;

public class AnnihilatorBody : MonoBehaviour
{
    [SerializeField]
    Material annihilatorMaterial;
    [SerializeField]
    Renderer mesh;
    // Use this for initialization
    void Start ()
    {
        mesh.material = annihilatorMaterial;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // _Threshold rises by one per second with no upper limit.
        mesh.material.SetFloat("_Threshold", mesh.material.GetFloat("_Threshold")+Time.deltaTime*1f);
    }
}
