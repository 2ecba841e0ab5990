// Stand-in for the Unity engine: UnityEngine.Object (name, Destroy, Instantiate, Find, Unity's "fake null").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Mimics UnityEngine.Object in memory: a destroyed object compares equal to null, Destroy
    /// queues the object with a due time on Lifecycle rather than removing it at once, and the Find
    /// methods read what Lifecycle has registered. Instantiate deep-copies a GameObject hierarchy
    /// by memberwise cloning each component and registering it, then rewrites fields so that
    /// references inside the copy point at the copies.
    /// </summary>
    public class Object
    {
        internal bool m_destroyed;
        string m_name = "";

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return m_name; }
        internal virtual void SetName(string value) { m_name = value ?? ""; }

        public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        // Unity's rule: a destroyed object compares equal to null.
        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Lifecycle.pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_time + Math.Max(0f, t)));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component c ? c.gameObject : null);
            if (!IsNull(go)) go.transform.root.gameObject.m_dontDestroy = true;
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in Lifecycle.FindAll(typeof(T))) return (T)o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Lifecycle.FindAll(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return Clone(original, null, false, default(Vector3), default(Quaternion)); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, default(Vector3), default(Quaternion)); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcGo = original as GameObject ?? (original is Component oc ? oc.gameObject : null);
            if (srcGo == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.m_destroyed = false;
                copy.m_name = original.name + "(Clone)";
                FixFields(copy, map, 0);
                return copy;
            }
            GameObject root = CloneGameObject(srcGo, map);
            foreach (object o in new List<object>(map.Values))
                if (o is Component c) FixFields(c, map, 0);
            root.name = srcGo.name + "(Clone)";
            Transform t = root.transform;
            if (!IsNull(parent)) { t.m_parent = parent; parent.m_children.Add(t); }
            if (placed) { t.position = position; t.rotation = rotation; }
            if (root.activeInHierarchy) Lifecycle.Activate(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneGameObject(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src, src.name);
            map[src] = go;
            foreach (Component c in src.m_components)
            {
                // MemberwiseClone copies every field, private ones included, whereas Unity's
                // Instantiate copies only serialized fields, so in Unity a private field without
                // SerializeField keeps its initializer value in the clone instead of the source's
                // value.
                Component cc = (Component)c.MemberwiseClone();
                cc.ResetForClone(go);
                go.m_components.Add(cc);
                map[c] = cc;
                Lifecycle.Register(cc);
            }
            go.m_transform = (Transform)map[src.transform];
            foreach (Transform child in src.transform.m_children)
            {
                GameObject cg = CloneGameObject(child.gameObject, map);
                cg.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(cg.m_transform);
            }
            return go;
        }

        // Fields that reference objects inside the cloned hierarchy point at the clones; arrays, lists and
        // serializable class instances are copied (as Unity's serializer does), other values are shared.
        static void FixFields(object obj, Dictionary<object, object> map, int depth)
        {
            for (Type t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (Lifecycle.IsCoreType(t)) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string)) continue;
                    object v = f.GetValue(obj);
                    object nv = CopyValue(v, map, depth);
                    if (!ReferenceEquals(v, nv)) f.SetValue(obj, nv);
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
            object mapped;
            if (map.TryGetValue(v, out mapped)) return mapped;
            if (v is Object) return v;
            if (depth > 4) return v;
            Type t = v.GetType();
            if (v is Array arr)
            {
                Array na = (Array)arr.Clone();
                map[v] = na;
                for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            // Dictionaries are copied here, though Unity does not serialize them, so a Dictionary
            // field in a Unity clone is left at its initializer value.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in (IDictionary)v) nd[e.Key] = CopyValue(e.Value, map, depth + 1);
                return nd;
            }
            if (Lifecycle.IsSerializableClass(t))
            {
                object copy = memberwiseClone.Invoke(v, null);
                map[v] = copy;
                FixFields(copy, map, depth + 1);
                return copy;
            }
            return v;
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
    }
}
