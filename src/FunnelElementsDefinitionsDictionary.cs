/*
 * Wraps a serialized FunnelElementsDefinitionsDictionary2 that maps funnel elements to FunnelPart
 * entries. Lookups, additions, removals, key checks and clearing go through its inner map. Writes
 * and ContainsKey first test Assert, so a missing wrapper or map turns them into no-ops that
 * return false where a result is needed.
 */
using UnityEngine;
using System;

/// <summary>
/// Funnel element definitions dictionary.
/// </summary>
[Serializable]
public class FunnelElementsDefinitionsDictionary
{
    [SerializeField] FunnelElementsDefinitionsDictionary2 dict = null;
    public FunnelElementsDefinitionsDictionary(FunnelElementsDefinitionsDictionary copy)
    {
        // Copies the source's entries into a new inner wrapper. The FunnelPart values themselves
        // are shared between the two instances.
        dict = new FunnelElementsDefinitionsDictionary2(copy.dict);
    }

    public FunnelElementsDefinitionsDictionary()
    {
        dict = new FunnelElementsDefinitionsDictionary2();
    }

    public bool TryGetValue(FunnelElements circleEnum, out ColorWheelScriptableObject.FunnelPart data)
    {
        data = null;
        return dict.Dictionary != null ? dict.Dictionary.TryGetValue(circleEnum, out data) : false;
    }

    /// <summary>
    /// A duplicate key makes Dictionary.Add throw ArgumentException. When Assert fails, the call is
    /// skipped silently.
    /// </summary>
    public void Add(FunnelElements circleType, ColorWheelScriptableObject.FunnelPart collection)
    {
        if (Assert)
        {
            dict.Dictionary.Add(circleType, collection);
        }
    }

    public void Remove(FunnelElements circleType)
    {
        if (Assert)
        {
            dict.Dictionary.Remove(circleType);
        }
    }

    /// <summary>
    /// Returns false both for an absent key and for a missing map, so callers cannot tell the two
    /// cases apart.
    /// </summary>
    public bool ContainsKey(FunnelElements circleType)
    {
        return Assert ? dict.Dictionary.ContainsKey(circleType) : false;
    }

    public void Clear(FunnelElements circleType, ColorWheelScriptableObject.FunnelPart collection)
    {
        if (Assert)
        {
            dict.Dictionary.Clear();
        }
    }
    /// <summary>
    /// True only when the serialized field and its map are both present.
    /// </summary>
    public bool Assert
    {
        get
        {
            return dict != null && dict.Dictionary != null;
        }
    }
}
