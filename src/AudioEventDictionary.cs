using UnityEngine;
using System;
/// <summary>
/// Audio event dictionary.
/// </summary>
[Serializable]
public class AudioEventDictionary : SerializedDictionary<Events, AudioClip>
{
    /// <summary>
    /// Parameterless constructor lets Unity create the table when deserializing; the base
    /// constructor supplies the empty dictionary.
    /// </summary>
    public AudioEventDictionary() { }
}
