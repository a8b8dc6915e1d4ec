using System;
/// <summary>
/// Score chain dictionary.
/// </summary>
[Serializable]
public class ScoreChainDictionary : SerializedDictionary<int, int> 
{
    /// <summary>
    /// Parameterless constructor lets Unity create the int-to-int table.
    /// </summary>
    public ScoreChainDictionary() { }
}
