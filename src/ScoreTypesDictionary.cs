using System;
/// <summary>
/// Score types dictionary.
/// </summary>
[Serializable]
public class ScoreTypesDictionary : SerializedDictionary<string, float>
{
    /// <summary>
    /// Parameterless constructor lets Unity create the string-to-float table.
    /// </summary>
    public ScoreTypesDictionary() { }
}
