using System;
using System.Collections.Generic;
/// <summary>
/// Circle list dictionary.
/// </summary>
[Serializable]
public class CircleListDictionary : SerializedDictionary<WheelElements, List<Circle>>
{
    /// <summary>
    /// Parameterless constructor lets Unity create the table; the base constructor supplies the
    /// empty dictionary.
    /// </summary>
    public CircleListDictionary() { }
}
