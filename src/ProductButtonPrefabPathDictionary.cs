using System;
/// <summary>
/// product button prefab path dictionary.
/// </summary>
[Serializable]
public class ProductButtonPrefabPathDictionary : PrefabPathDictionary
{
    /// <summary>
    /// Keys are ints mapped to prefab path strings, as in PrefabPathDictionary.
    /// </summary>
    public ProductButtonPrefabPathDictionary() { }
}
