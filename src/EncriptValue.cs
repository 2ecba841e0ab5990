/*
 * Static name-to-value store for ints and doubles. Each int sits in one component of a Vector3 and
 * each double in one slot of a three-element array, with the slot chosen by the static key. The
 * Add and Minus helpers read the current value, adjust it and write it back through the setters.
 */
using UnityEngine;
using System.Collections.Generic;

public class EncriptValue : MonoBehaviour {

    public static int key = 0;

    public static Dictionary<string, Vector3> list = new Dictionary<string, Vector3>();

    public static Dictionary<string, ListDouble> listDouble = new Dictionary<string, ListDouble>();

    [System.Serializable]
    public class ListDouble
    {
        public double[] list = new double[3];
    }

    /// <summary>
    /// Writes the value into x, y or z for key 0, 1 or 2 and zeroes the other two; for any other
    /// key the stored vector is all zero.
    /// </summary>
    public static void SetInt(string name, int value)
    {
        Vector3 vector = new Vector3();
        if (key == 0)
        {
            vector = new Vector3(value, 0, 0);
        }
        if (key == 1)
        {
            vector = new Vector3(0, value, 0);
        }
        if (key == 2)
        {
            vector = new Vector3(0, 0, value);
        }

        // Repeated names overwrite, so each name holds one entry.
        if (!list.ContainsKey(name))
        {
            list.Add(name, vector);
        }
        else
        {
            list[name] = vector;
        }
    }

    /// <summary>
    /// A missing name reads as 0, so AddInt("a", 5) on an empty store leaves 5.
    /// </summary>
    public static void AddInt(string name, int value)
    {
        SetInt(name, GetInt(name) + value);
    }

    public static void MinusInt(string name, int value)
    {
        SetInt(name, GetInt(name) - value);
    }

    /// <summary>
    /// Reads only the component for the current key, so a value written while key was 0 reads back
    /// as 0 once key is 1; for a key outside 0 to 2 an existing entry reads as -1 while a missing
    /// name still gives 0.
    /// </summary>
    public static int GetInt(string  name)
    {
        if (list.ContainsKey(name))
        {
            int _int = -1;
            if (key == 0)
            {
                _int = (int)list[name].x;
            }
            if (key == 1)
            {
                _int = (int)list[name].y;
            }
            if (key == 2)
            {
                _int = (int)list[name].z;
            }
            return _int;
        }
        else
        {
            return 0;
        }
    }

    public static void SetDouble(string name, double value)
    {
        ListDouble list = new ListDouble();
        // key must be 0, 1 or 2, otherwise the three-element array throws
        // IndexOutOfRangeException; each call allocates a fresh array, so the other two slots
        // reset to 0.
        list.list[key] = value;
        if (!listDouble.ContainsKey(name))
        {
            listDouble.Add(name, list);
        }
        else
        {
            listDouble[name] = list;
        }
    }

    public static void AddDouble(string name, double value)
    {
        SetDouble(name, GetDouble(name) + value);
    }

    public static void MinusDouble(string name, double value)
    {
        SetDouble(name, GetDouble(name) - value);
    }

    public static double GetDouble(string name)
    {
        if (listDouble.ContainsKey(name))
        {
            return listDouble[name].list[key];
        }
        else
        {
            return 0;
        }
    }
}
