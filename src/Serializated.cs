/*
 * Gives .NET serialization surrogates for Unity types that a formatter can't handle on its own,
 * plus a reflection helper that finds the element type of sequence types. Vector3Surrogate stores
 * x, y and z as named values and rebuilds the vector from them. TypeSystem checks arrays, generic
 * arguments, interfaces and base types in turn to find an IEnumerable<T>.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;

/// <summary>
/// Had to manually write serialization protocols for unity engine types.
/// </summary>
internal sealed class Vector3Surrogate : ISerializationSurrogate
{
    // Method called to serialize a Vector3 object
    public void GetObjectData(System.Object obj,
                              SerializationInfo info, StreamingContext context)
    {
        Vector3 v3 = (Vector3)obj;
        info.AddValue("x", v3.x);
        info.AddValue("y", v3.y);
        info.AddValue("z", v3.z);
    }

    // Method called to deserialize a Vector3 object
    public System.Object SetObjectData(System.Object obj,
                                       SerializationInfo info, StreamingContext context,
                                       ISurrogateSelector selector)
    {
        // Vector3 is a struct, so the cast unboxes a copy; the filled copy has to be boxed again
        // and returned for the formatter to use it.
        Vector3 v3 = (Vector3)obj;
        v3.x = (float)info.GetValue("x", typeof(System.Single));
        v3.y = (float)info.GetValue("y", typeof(System.Single));
        v3.z = (float)info.GetValue("z", typeof(System.Single));
        obj = v3;
        return obj;
    }
}
internal sealed class Texture2DSurrogate : ISerializationSurrogate
{
    public void GetObjectData(System.Object obj,
                              SerializationInfo info, StreamingContext context)
    {
        Texture2D texture = (Texture2D)obj;
    }

    public System.Object SetObjectData(System.Object obj,
                                       SerializationInfo info, StreamingContext context,
                                       ISurrogateSelector selector)
    {
        Texture2D texture = (Texture2D)obj;
        return obj;
    }
}
internal sealed class TransformSurrogate : ISerializationSurrogate
{
    public void GetObjectData(System.Object obj,
                              SerializationInfo info, StreamingContext context)
    {
        Transform transform = (Transform)obj;
    }

    public System.Object SetObjectData(System.Object obj,
                                       SerializationInfo info, StreamingContext context,
                                       ISurrogateSelector selector)
    {
        Transform transform = (Transform)obj;
        return obj;
    }
}
internal static class TypeSystem
{
    /// <summary>
    /// Returns T for a type that implements IEnumerable&lt;T&gt;, and the type itself otherwise:
    /// int[] gives int, List&lt;string&gt; gives string, and string gives string.
    /// </summary>
    internal static Type GetElementType(Type seqType)
    {
        Type ienum = FindIEnumerable(seqType);
        if (ienum == null) { return seqType; }
        return ienum.GetGenericArguments()[0];
    }
    private static Type FindIEnumerable(Type seqType)
    {
        // string is excluded, so it counts as a single value rather than a sequence of char.
        if (seqType == null || seqType == typeof(string))
            return null;
        if (seqType.IsArray)
            return typeof(IEnumerable<>).MakeGenericType(seqType.GetElementType());
        // Tries each generic argument as T before falling back to the interface search.
        if (seqType.IsGenericType)
        {
            foreach (Type arg in seqType.GetGenericArguments())
            {
                Type ienum = typeof(IEnumerable<>).MakeGenericType(arg);
                if (ienum.IsAssignableFrom(seqType))
                {
                    return ienum;
                }
            }
        }
        // Searches interfaces recursively and then the base type chain, returning the first match
        // found.
        Type[] ifaces = seqType.GetInterfaces();
        if (ifaces != null && ifaces.Length > 0)
        {
            foreach (Type iface in ifaces)
            {
                Type ienum = FindIEnumerable(iface);
                if (ienum != null) return ienum;
            }
        }
        if (seqType.BaseType != null && seqType.BaseType != typeof(object))
        {
            return FindIEnumerable(seqType.BaseType);
        }
        return null;
    }
    public static bool IsEnumerableType(Type type)
    {
        // Looking up by simple name matches the non-generic IEnumerable interface.
        return null != type.GetInterface("IEnumerable");
    }
    public static bool IsCollectionType(Type type)
    {
        // Likewise matches the non-generic ICollection interface by its simple name.
        return null != type.GetInterface("ICollection");
    }
}
