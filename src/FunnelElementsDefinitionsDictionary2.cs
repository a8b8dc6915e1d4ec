/*
 * Maps funnel elements to FunnelPart data on top of SerializedDictionary, which supplies the
 * guarded add, remove and lookup operations. It adds a copy constructor and a public getter for
 * the backing map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Funnel element definitions dictionary.
/// </summary>
[Serializable]
public class FunnelElementsDefinitionsDictionary2 : SerializedDictionary<FunnelElements, ColorWheelScriptableObject.FunnelPart>
{

    /// <summary>
    /// The base constructor runs first and creates an empty map. That map is replaced only when the
    /// source has one, so a source without a map yields an empty copy.
    /// </summary>
    public FunnelElementsDefinitionsDictionary2(FunnelElementsDefinitionsDictionary2 copy)
    {
        if (copy.Dictionary != null)
        {
            _Dictionary = new Dictionary<FunnelElements, ColorWheelScriptableObject.FunnelPart>(copy.Dictionary);
        }
    }

    public FunnelElementsDefinitionsDictionary2()
    {
        _Dictionary = new Dictionary<FunnelElements, ColorWheelScriptableObject.FunnelPart>();
    }

    /// <summary>
    /// Returns the live backing map, so edits made through it change this instance.
    /// </summary>
    public Dictionary<FunnelElements, ColorWheelScriptableObject.FunnelPart> Dictionary
    {
        get
        {
            return _Dictionary;
        }
    }
}
