/*
 * Serializable settings filled from JSON by JsonDataBase: two replenish times in minutes, an
 * advert count limit and two lists of level indices.
 */
using UnityEngine;

[System.Serializable]
public class ColorfillPreference
{
    public JsonDataBase.JsonDataTypeTraits JsonDataType;
    public int Version;
    public double JokerballReplenishInMin;
    public double RollbackReplenishInMin;
    public int InterstitialAdvertCountMax;
    public int[] RateUsMilestoneLevelIndices;
    public int[] LevelIndicesConnectedToHelp;
}
