/*
 * Keeps the circle data collections for each wheel element in a Unity-serializable dictionary. It
 * exposes the backing map directly and offers a lookup that returns false, rather than throwing,
 * when that map is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Circle type definitions dictionary.
/// </summary>
[Serializable]
public class CircleTypeDefinitionsDictionary2 : Helper.SerializableDictionary<WheelElements, CircleDataCollection>
{
    public CircleTypeDefinitionsDictionary2(CircleTypeDefinitionsDictionary2 copy)
    {
        // A source with no map leaves _Dictionary unassigned by this constructor. Otherwise the
        // new map copies the source's entries, so both instances share the same
        // CircleDataCollection objects.
        if (copy.Dictionary != null)
        {
            _Dictionary = new Dictionary<WheelElements, CircleDataCollection>(copy.Dictionary);
        }
    }

    public CircleTypeDefinitionsDictionary2()
    {
        _Dictionary = new Dictionary<WheelElements, CircleDataCollection>();
    }

    public Dictionary<WheelElements, CircleDataCollection> Dictionary
    {
        get
        {
            return _Dictionary;
        }
    }

    public bool TryGetValue(WheelElements circleEnum, out CircleDataCollection data)
    {
        data = null;
        // The out value is preset to null, so a missing map and a missing key both return false
        // with data set to null.
        return _Dictionary != null ? _Dictionary.TryGetValue(circleEnum, out data) : false;
    }
}
