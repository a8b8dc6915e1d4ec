using System;
using UnityEngine;

/// <summary>
/// This class works as a holder class for some object that maybe need to track
/// but do not want to reference anymore but still keep the object
/// </summary>

public class ObjectHolder
{
    // SER
    public UnityEngine.Object[] JsonDataAssetBundleObjects;
    public UnityEngine.Object[] LevelAssetBundleObjects;
    public UnityEngine.Object[] PrizeCollectionAssetBundleObjects;

    public System.Exception LastExceptionObject;

    /// <summary>
    /// Fields start null. The shared instance keeps whatever is stored in them referenced for as
    /// long as it lives.
    /// </summary>
    public static ObjectHolder GetInstance()
    {
        return Singleton<ObjectHolder>.Instance;
    }
}
