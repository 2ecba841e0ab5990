using System;
using UnityEngine;

/// <summary>
/// One Update and LateUpdate for many objects: components add their handler to myUpdate or
/// myLateUpdate in OnEnable and remove it in OnDisable, and this calls them every frame. Adding a
/// handler creates the caller object when no scene holds one. A handler whose object has been
/// destroyed is dropped, and an exception in one handler does not stop the others.
/// </summary>
public class TiminigUpdate : MonoBehaviour
{
    public delegate void MyUpdate();

    static TiminigUpdate instance;
    static MyUpdate update, lateUpdate;

    public static event MyUpdate myUpdate
    {
        add { Runner(); update += value; }
        remove { update -= value; }
    }

    public static event MyUpdate myLateUpdate
    {
        add { Runner(); lateUpdate += value; }
        remove { lateUpdate -= value; }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }
        instance = this;
    }

    void Update()
    {
        Call(false);
    }

    void LateUpdate()
    {
        Call(true);
    }

    static void Call(bool late)
    {
        MyUpdate handlers = late ? lateUpdate : update;
        if (handlers == null)
            return;
        foreach (MyUpdate handler in handlers.GetInvocationList())
        {
            UnityEngine.Object target = handler.Target as UnityEngine.Object;
            if (!ReferenceEquals(target, null) && target == null)
            {
                if (late) lateUpdate -= handler;
                else update -= handler;
                continue;
            }
            try
            {
                handler();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
    }

    static void Runner()
    {
        if (instance == null)
        {
            GameObject go = new GameObject("TiminigUpdate");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<TiminigUpdate>();
        }
    }
}
