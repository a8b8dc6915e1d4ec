using System;
/// <summary>
/// level button prefab path dictionary.
/// </summary>
[Serializable]
public class LevelButtonPrefabPathDictionary : PrefabPathDictionary
{
    /// <summary>
    /// Keys are ints mapped to prefab path strings, as in PrefabPathDictionary.
    /// </summary>
    public LevelButtonPrefabPathDictionary() { }
}
