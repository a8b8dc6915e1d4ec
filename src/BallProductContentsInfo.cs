/*
 * Holds ball product data read from JSON by JsonDataBase: a type tag, a version and two integer
 * arrays.
 */
using UnityEngine;

public class BallProductContentsInfo
{
    public JsonDataBase.JsonDataTypeTraits JsonDataType;
    public int Version;
    public int[] AvailableBallRange;
    public int[] UnavailableBalls;
}
