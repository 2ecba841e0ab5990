/*
 * Records the positions of every registered RecordMove for maxLenghtArray updates and writes them
 * to record.dat. RecordMove objects register in their Start. This Start waits for the end of the
 * first frame, sizes each buffer and the save array, and one second later turns recording on.
 * Update then stores one position per object per frame and, after the last frame, saves with
 * BinaryFormatter and stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class RecordController : MonoBehaviour {
    /// <summary>
    /// Set in Awake; RecordMove.Start dereferences it, so this component must be awake before any
    /// RecordMove starts.
    /// </summary>
    public static RecordController instance;

    public bool record = false;

    public int frame = 0;

    private List<RecordMove> objs = new List<RecordMove>();

    public int maxLenghtArray = 20;

    private ArrayPosition arrayPosition = new ArrayPosition();

   [System.Serializable]
    public class ArrayPosition
    {
        public ArrayPos[] arrayPos;
    }

    [System.Serializable]
    public class ArrayPos
    {
        public Position[] position;
        public string name = "X";
    }

    [System.Serializable]
    public class Position
    {
        public float x;
        public float y;
        public float z;
    }

    void Awake()
    {
        instance = this;
    }

    public void SetObj(RecordMove value)
    {
        objs.Add(value);
        // Objects registering after Start allocated the save array get their buffer here, while
        // the save array keeps the count taken at that time.
        if (arrayPosition.arrayPos != null) value.SetArray(maxLenghtArray);
    }

    IEnumerator Start ()
    {
        // Waiting until the end of the first frame lets RecordMove instances present at load
        // register in their Start first.
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < objs.Count; i++)
        {
            objs[i].SetArray(maxLenghtArray);
        }

        arrayPosition.arrayPos = new ArrayPos[objs.Count];
        yield return new WaitForSeconds(1);
        record = true;
    }
    void Update()
    {
        if (record)
        {
            // Frames 0 to maxLenghtArray − 1 are captured one per Update, so the span depends on
            // frame rate: 20 frames at 60 fps cover about a third of a second.
            if (frame < maxLenghtArray)
            {
                for (int i = 0; i < objs.Count; i++)
                {
                    objs[i].SetFrame(frame);
                }
                frame++;
            }
            else
            {
                print("END RECORD");
                Save();
                record = false;
            }
        }
    }

    /// <summary>
    /// Copies the vector into a [Serializable] class so BinaryFormatter can write it.
    /// </summary>
    public static Position SetPosition(Vector3 vector)
    {
        return new Position { x = vector.x, y = vector.y, z = vector.z };
    }

    // Main Save
    public void Save()
    {
        Stream stream = null;
        BinaryFormatter formatter = new BinaryFormatter();   //Initialize BinaryFormatter and save as Binary

        // FileMode.Create replaces any earlier record.dat in persistentDataPath.
        stream = File.Open(Application.persistentDataPath + "/record.dat", FileMode.Create);
        SaveData();
        formatter.Serialize(stream, arrayPosition);
        stream.Close();
    }

    /// <summary>
    /// Pairs arrayPos[i] with objs[i] by registration order, so only the first arrayPos.Length
    /// objects are written, each entry taking that object's buffer array.
    /// </summary>
    public void SaveData()
    {
        for (int i = 0; i < arrayPosition.arrayPos.Length; i++)
        {
            if (arrayPosition.arrayPos[i] == null)
            {
                arrayPosition.arrayPos[i] = new ArrayPos();
            }
            arrayPosition.arrayPos[i].position = new Position[maxLenghtArray];
            arrayPosition.arrayPos[i].position = objs[i].GetArray();
        }
    }
}
