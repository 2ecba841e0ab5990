/*
 * Per-object recorder: it registers with RecordController.instance on start. The controller sizes
 * its position array, fills it by frame index from the world position and reads it back for
 * saving.
 */
using UnityEngine;

public class RecordMove : MonoBehaviour {

    private RecordController.Position[] array;

    private int current = 0;
	// Use this for initialization
	void Start ()
    {
        RecordController.instance.SetObj(this);
    }
	
    public void SetArray(int value)
    {
        array = new RecordController.Position[value];
    }

    public void SetFrame(int frame)
    {
        // frame must be below the length given to SetArray, or the write throws.
        array[frame] = RecordController.SetPosition(transform.position);
    }

    public RecordController.Position[] GetArray()
    {
        return array;
    }
}
