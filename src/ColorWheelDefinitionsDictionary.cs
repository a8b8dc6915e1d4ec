/*
 * Wraps a serialized CircleTypeDefinitionsDictionary2 and routes lookups, additions, removals and
 * clearing to its inner map. Each writing call first checks Assert, so a missing wrapper or map
 * makes the call do nothing. Copying delegates to the inner type's copy constructor.
 */
using UnityEngine;
using System;

/// <summary>
/// Circle type definitions dictionary.
/// </summary>
[Serializable]
public class ColorWheelDefinitionsDictionary
{
    [SerializeField] CircleTypeDefinitionsDictionary2 dict = null;
    public ColorWheelDefinitionsDictionary(ColorWheelDefinitionsDictionary copy)
    {
        // Builds a new inner wrapper from the source's, so entries are copied but the
        // CircleDataCollection values stay shared.
        dict = new CircleTypeDefinitionsDictionary2(copy.dict);
    }

    public ColorWheelDefinitionsDictionary()
    {
        dict = new CircleTypeDefinitionsDictionary2();
    }

    public bool TryGetValue(WheelElements circleEnum, out CircleDataCollection data)
    {
        data = null;
        return dict.Dictionary != null ? dict.Dictionary.TryGetValue(circleEnum, out data) : false;
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if circleType is already present. When Assert is
    /// false, nothing is added and nothing is thrown.
    /// </summary>
    public void Add(WheelElements circleType, CircleDataCollection collection)
    {
        if(Assert)
        {
            dict.Dictionary.Add(circleType, collection);
        }
    }

    public void Remove(WheelElements circleType, CircleDataCollection collection)
    {
        if (Assert)
        {
            dict.Dictionary.Remove(circleType);
        }
    }

    /// <summary>
    /// Empties every entry in the inner map.
    /// </summary>
    public void Clear(WheelElements circleType, CircleDataCollection collection)
    {
        if (Assert)
        {
            dict.Dictionary.Clear();
        }
    }
    /// <summary>
    /// True only when both the serialized field and its inner map exist. Add, Remove and Clear are
    /// gated on this check.
    /// </summary>
    public bool Assert
    {
        get
        {
            return dict != null && dict.Dictionary != null;
        }
    }
}
