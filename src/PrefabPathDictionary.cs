using System;
/// <summary>
/// level button prefab path dictionary.
/// </summary>
[Serializable]
public class PrefabPathDictionary : SerializedDictionary<int, string>
{
    /// <summary>
    /// Parameterless constructor lets Unity create the table; the base constructor supplies the
    /// empty dictionary.
    /// </summary>
    public PrefabPathDictionary() { }
}
