using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// A base as bytes: the objects registered with ControlGame (guards, turrets, cameras, lasers,
/// generators, servers, velcro, pillars, barrels, both consoles, the teleport and the save map),
/// each with its prefab name, position, rotation and the plain values of its component (levels,
/// patrol type and path, camera mode, open rooms...). BinaryFormatter writes them with the
/// surrogates of Serializated.cs. LoadBase rebuilds a base from such bytes (the server's getBase
/// reply, or the local file through SaveLoadMenu): each object comes from its prefab
/// Resources/SceneObjs/&lt;name&gt;, as CreateFurniture places them, and the objects of the base shown
/// before are removed. byteToServer holds the bytes ProfileBase.SaveBase uploads.
/// </summary>
public static class SaveLoad
{
    public static byte[] byteToServer;

    [Serializable]
    public class Base
    {
        public List<Item> items = new List<Item>();
    }

    [Serializable]
    public class Item
    {
        public string name;
        public Vector3 position;
        public Vector3 rotation;
        public List<string> fields = new List<string>();
        public List<object> values = new List<object>();
    }

    // Prefab name of each kind of base object; the names are the BlackMarcket.TypeShop names
    // CreateFurniture loads from SceneObjs/, plus the teleport and the save map.
    static readonly Dictionary<Type, string> names = new Dictionary<Type, string>
    {
        { typeof(EnemyController), "Enemy" },
        { typeof(Turret), "Turret" },
        { typeof(CameraEnemy), "Camera" },
        { typeof(Laser), "Laser" },
        { typeof(Generator), "Generator" },
        { typeof(ServerEnemy), "Server" },
        { typeof(Velcro), "Velcro" },
        { typeof(Pillar), "Pillar" },
        { typeof(Barrel), "Barrel_Explosion" },
        { typeof(ControlConsole), "ControlConsole" },
        { typeof(ConsoleCamera), "CameraConsole" },
        { typeof(Teleport), "Teleport" },
        { typeof(SaveMap), "SaveMap" },
    };

    public static void LoadBase(byte[] data)
    {
        if (data == null || data.Length == 0)
        {
            MyDebug.Log("Load base: no data");
            return;
        }
        Base save;
        try
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                save = (Base)Formatter().Deserialize(stream);
            }
        }
        catch (Exception e)
        {
            MyDebug.LogError("Load base: the data is not a base save: " + e.Message);
            return;
        }
        Build(save);
    }

    /// <summary>
    /// The current base of the scene as bytes.
    /// </summary>
    internal static byte[] Pack()
    {
        Base save = new Base();
        ControlGame cg = ControlGame.instance;
        List<Component> objects = new List<Component>();
        Add(objects, cg.teleport);
        Add(objects, cg.saveMap);
        Add(objects, cg.controlConsole);
        Add(objects, cg.consoleCamera);
        AddAll(objects, cg.enemyController);
        AddAll(objects, cg.turret);
        AddAll(objects, cg.camEnemy);
        AddAll(objects, cg.laser);
        AddAll(objects, cg.generator);
        AddAll(objects, cg.server);
        AddAll(objects, cg.velcro);
        AddAll(objects, cg.pillar);
        AddAll(objects, cg.barrel);
        for (int i = 0; i < objects.Count; i++)
        {
            Component c = objects[i];
            Item item = new Item();
            item.name = names[c.GetType()];
            item.position = c.transform.position;
            item.rotation = c.transform.eulerAngles;
            foreach (FieldInfo field in SavedFields(c.GetType()))
            {
                object value = ToSaved(field.GetValue(c));
                if (value == null)
                    continue;
                item.fields.Add(field.Name);
                item.values.Add(value);
            }
            save.items.Add(item);
        }

        using (MemoryStream stream = new MemoryStream())
        {
            Formatter().Serialize(stream, save);
            return stream.ToArray();
        }
    }

    /// <summary>
    /// Puts the saved objects in place of the scene's current base objects. An object whose prefab
    /// is not found reuses a current object of its kind when there is one.
    /// </summary>
    static void Build(Base save)
    {
        ControlGame cg = ControlGame.instance;
        List<Component> current = new List<Component>();
        Add(current, cg.teleport);
        Add(current, cg.saveMap);
        // The scene's own save map, which may not have registered with ControlGame yet.
        Add(current, SaveMap.instance);
        AddAll(current, cg.cc_list);
        Add(current, cg.controlConsole);
        AddAll(current, cg.consoleCameraList);
        Add(current, cg.consoleCamera);
        AddAll(current, cg.enemyController);
        AddAll(current, cg.turret);
        AddAll(current, cg.camEnemy);
        AddAll(current, cg.laser);
        AddAll(current, cg.generator);
        AddAll(current, cg.server);
        AddAll(current, cg.velcro);
        AddAll(current, cg.pillar);
        AddAll(current, cg.barrel);
        AddAll(current, cg.saveMapList);

        List<Component> kept = new List<Component>();
        int built = 0;
        foreach (Item item in save.items)
        {
            Type type = TypeOf(item.name);
            if (type == null)
            {
                MyDebug.LogError("Load base: unknown object " + item.name);
                continue;
            }
            Component c = null;
            GameObject prefab = Resources.Load<GameObject>("SceneObjs/" + item.name);
            if (prefab != null)
            {
                GameObject obj = UnityEngine.Object.Instantiate(prefab, item.position, Quaternion.Euler(item.rotation));
                obj.name = item.name;
                c = obj.GetComponent(type);
            }
            else
            {
                c = current.Find(x => x.GetType() == type && !kept.Contains(x));
                if (c != null)
                {
                    kept.Add(c);
                    c.transform.position = item.position;
                    c.transform.rotation = Quaternion.Euler(item.rotation);
                }
            }
            if (c == null)
            {
                MyDebug.LogError("Load base: no prefab SceneObjs/" + item.name);
                continue;
            }
            Restore(c, item);
            built++;
        }

        // The old objects go; the new ones register with ControlGame in their Start.
        List<Component> removed = new List<Component>();
        foreach (Component c in current)
        {
            if (!kept.Contains(c) && !removed.Contains(c))
            {
                removed.Add(c);
                UnityEngine.Object.Destroy(c.gameObject);
            }
        }
        Remove(cg.enemyController, removed);
        Remove(cg.turret, removed);
        Remove(cg.camEnemy, removed);
        Remove(cg.laser, removed);
        Remove(cg.generator, removed);
        Remove(cg.server, removed);
        Remove(cg.velcro, removed);
        Remove(cg.pillar, removed);
        Remove(cg.barrel, removed);
        Remove(cg.cc_list, removed);
        Remove(cg.consoleCameraList, removed);
        Remove(cg.saveMapList, removed);
        foreach (Component c in removed)
        {
            foreach (ObjectImgPosition img in c.GetComponentsInChildren<ObjectImgPosition>())
                cg.objsPos.Remove(img);
        }
        cg.objsPos.RemoveAll(x => x == null);
        if (removed.Contains(cg.controlConsole)) cg.controlConsole = null;
        if (removed.Contains(cg.consoleCamera)) cg.consoleCamera = null;
        if (removed.Contains(cg.saveMap)) cg.saveMap = null;
        if (removed.Contains(cg.teleport)) cg.teleport = null;

        MyDebug.Log("Load base: " + built + " objects");
    }

    static Type TypeOf(string name)
    {
        foreach (KeyValuePair<Type, string> p in names)
        {
            if (p.Value == name)
                return p.Key;
        }
        return null;
    }

    static void Add(List<Component> list, Component c)
    {
        if (c != null && !list.Contains(c))
            list.Add(c);
    }

    static void AddAll<T>(List<Component> list, List<T> items) where T : Component
    {
        for (int i = 0; i < items.Count; i++)
            Add(list, items[i]);
    }

    static void Remove<T>(List<T> list, List<Component> removed) where T : Component
    {
        list.RemoveAll(x => x == null || removed.Contains(x));
    }

    /// <summary>
    /// The fields Unity would serialize (public or [SerializeField], not [NonSerialized]) whose
    /// values are plain: numbers, bools, strings, enums, Vector3, and arrays or lists of those.
    /// References to scene objects are not part of a save.
    /// </summary>
    static List<FieldInfo> SavedFields(Type type)
    {
        List<FieldInfo> list = new List<FieldInfo>();
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsNotSerialized)
                    continue;
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    continue;
                Type element = TypeSystem.GetElementType(f.FieldType);
                if (f.FieldType != typeof(string) && TypeSystem.IsEnumerableType(f.FieldType) &&
                    !(f.FieldType.IsArray || (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))))
                    continue;
                if (Plain(element))
                    list.Add(f);
            }
        }
        return list;
    }

    static bool Plain(Type t)
    {
        return t.IsPrimitive || t == typeof(string) || t.IsEnum || t == typeof(Vector3);
    }

    // Enums are kept as ints and collections as object arrays, so a save holds no game types.
    static object ToSaved(object value)
    {
        if (value == null)
            return null;
        if (value is Enum)
            return Convert.ToInt32(value);
        if (!(value is string) && value is IEnumerable)
        {
            List<object> list = new List<object>();
            foreach (object o in (IEnumerable)value)
                list.Add(ToSaved(o));
            return list.ToArray();
        }
        return value;
    }

    static void Restore(Component c, Item item)
    {
        List<FieldInfo> fields = SavedFields(c.GetType());
        for (int i = 0; i < item.fields.Count && i < item.values.Count; i++)
        {
            FieldInfo field = fields.Find(f => f.Name == item.fields[i]);
            if (field == null)
                continue;
            try
            {
                field.SetValue(c, FromSaved(item.values[i], field.FieldType));
            }
            catch (Exception e)
            {
                MyDebug.Log("Load base: " + item.name + "." + field.Name + " not restored: " + e.Message);
            }
        }
    }

    static object FromSaved(object value, Type type)
    {
        if (type.IsEnum)
            return Enum.ToObject(type, value);
        if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
        {
            Type element = TypeSystem.GetElementType(type);
            object[] saved = (object[])value;
            Array array = Array.CreateInstance(element, saved.Length);
            for (int i = 0; i < saved.Length; i++)
                array.SetValue(FromSaved(saved[i], element), i);
            if (type.IsArray)
                return array;
            IList list = (IList)Activator.CreateInstance(type);
            foreach (object o in array)
                list.Add(o);
            return list;
        }
        if (type.IsPrimitive && value.GetType() != type)
            return Convert.ChangeType(value, type);
        return value;
    }

    static BinaryFormatter Formatter()
    {
        StreamingContext context = new StreamingContext(StreamingContextStates.All);
        SurrogateSelector selector = new SurrogateSelector();
        selector.AddSurrogate(typeof(Vector3), context, new Vector3Surrogate());
        selector.AddSurrogate(typeof(Texture2D), context, new Texture2DSurrogate());
        selector.AddSurrogate(typeof(Transform), context, new TransformSurrogate());
        BinaryFormatter formatter = new BinaryFormatter(selector, context);
        formatter.Binder = new SaveBinder();
        return formatter;
    }

    /// <summary>
    /// Bytes from the server are read only into the save's own types: the two save classes, lists
    /// and arrays, strings, numbers and Vector3.
    /// </summary>
    sealed class SaveBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !Allowed(type))
                throw new SerializationException("Type not allowed in a base save: " + typeName);
            return type;
        }

        static bool Allowed(Type t)
        {
            if (t.IsArray)
                return Allowed(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Allowed(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t == typeof(string) || t == typeof(object) || t == typeof(Vector3) ||
                t == typeof(Base) || t == typeof(Item);
        }
    }
}
