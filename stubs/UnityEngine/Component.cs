// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (messages, coroutines, Invoke).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_go;
        internal bool m_awoken, m_started, m_enableCalled;

        public GameObject gameObject { get { return m_go; } }
        public Transform transform { get { return m_go == null ? null : m_go.transform; } }

        internal override string GetName() { return m_go == null ? base.GetName() : m_go.name; }
        internal override void SetName(string value) { if (m_go == null) base.SetName(value); else m_go.name = value; }
        internal virtual bool IsEnabled { get { return true; } }

        internal virtual void ResetForClone(GameObject go)
        {
            m_go = go;
            m_destroyed = false;
            m_awoken = m_started = m_enableCalled = false;
        }

        public T GetComponent<T>() { return m_go.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        internal override bool IsEnabled { get { return m_enabled; } }

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (!m_awoken || m_go == null || !m_go.activeInHierarchy) return;
                if (value) Lifecycle.CallEnable(this); else Lifecycle.CallDisable(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
                    int n = m.GetParameters().Length;
                    if (n > 1) continue;
                    IEnumerator e = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, n == 1 ? new object[] { value } : null, null);
                    return Coroutines.Start(this, e, methodName);
                }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }
        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.m_root == routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.m_method == methodName); }

        /// <summary>
        /// Invoke is the only timer call here; Unity's MonoBehaviour also has InvokeRepeating,
        /// CancelInvoke and IsInvoking.
        /// </summary>
        public void Invoke(string methodName, float time) { Coroutines.AddInvoke(this, methodName, time); }
    }
}
