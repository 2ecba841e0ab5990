using System.Collections.Generic;
using LitJson;

/// <summary>
/// В скрипте передаем нужные значения ключа из JSON
/// </summary>
public class JsonToValue : UnityEngine.MonoBehaviour
{   
    /// <summary>
    /// Передаем значения в контекст
    /// </summary>
    public static string Get(JsonData json, string _name)
    {
        return json[_name] == null ? "null" : json[_name].ToString();
    }

    /// <summary>
    /// Returns false for null data, non-object data or an absent key.
    /// </summary>
    public static bool JsonDataContainsKey(JsonData data, string key)
     {
         // If the passed in data is null, that means the key doesn't exist.
         // Return false.
         bool contains = false;
 
         if (data == null)
             return contains;
 
         // The LitJson library throws an exception if we try to access a key
         // on a piece of data that is not a JSON object. This is annoying since
         // most of the time we simply want to return false if the passed in data is
         // not a JSON object. So we have to add a somewhat expensive check first.
         if (!data.IsObject)
             return contains;
 
         System.Collections.IDictionary dictionary = data as System.Collections.IDictionary;
 
         if (dictionary == null)
             return contains;
 
         if (dictionary.Contains(key))
             contains = true;
 
         return contains;
     }

    /// <summary>
    /// Проверка если на ключ null
    /// </summary>
    public static bool JsonNull(JsonData data, string key)
     {
         bool missing = true;
 
        // Data.Keys requires a JSON object; other data is not guarded against here.
        List<string> keys = new List<string>(data.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            if(keys[i] == key)
            {
                missing = false;
            }
        }
 
         return missing;
     }

    /// <summary>
    /// Проверка на совпадение ключа
    /// </summary>
    public static bool Key(JsonData data, string key)
    {
        bool contains = false;

        List<string> keys = new List<string>(data.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            if (keys[i] == key)
            {
                contains = true;
            }
        }

        return contains;
    }

    /// <summary>
    /// Проверка если null
    /// </summary>
    public static bool Null(string value)
    {
        // Matches the literal text "null", as produced when a JSON null is turned into a string.
        return value == "null";
    }
}
