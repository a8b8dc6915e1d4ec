/*
 * Generic Unity-serializable dictionary base whose constructor creates an empty backing map. Its
 * operations check Assert first, so a null map leads to false, 0 or no action rather than an
 * exception.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


[Serializable]
public abstract class SerializedDictionary<TypeIn, TypeOut> : Helper.SerializableDictionary<TypeIn, TypeOut>
{
    public SerializedDictionary()
    {
        _Dictionary = new Dictionary<TypeIn, TypeOut>();
    }

    /// <summary>
    /// A missing key or a missing map leaves value at default(TypeOut), so for example an int value
    /// reads 0.
    /// </summary>
    public bool TryGetValue(TypeIn key, out TypeOut value)
    {
        value = default(TypeOut);
        return _Dictionary != null ? _Dictionary.TryGetValue(key, out value) : false;
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a duplicate key. It is skipped only when the map
    /// is null.
    /// </summary>
    public void Add(TypeIn key, TypeOut value)
    {
        if (Assert)
        {
            _Dictionary.Add(key, value);
        }
    }

    public void Remove(TypeIn key)
    {
        if (Assert)
        {
            _Dictionary.Remove(key);
        }
    }

    public bool ContainsKey(TypeIn key)
    {
        return Assert ? _Dictionary.ContainsKey(key) : false;
    }

    public void Clear()
    {
        if(Assert)
        {
            _Dictionary.Clear();
        }
    }

    /// <summary>
    /// A method rather than a property; it returns 0 when the map is null.
    /// </summary>
    public int Count()
    {
        return Assert ? _Dictionary.Count : 0;
    }

    public bool Assert
    {
        get
        {
            return _Dictionary != null;
        }
    }
}
