using System;

/// <summary>
/// Enough to load a downloaded bundle again from the cache when there is no connection: its
/// address and version. Kept through Storage, so it must stay serializable.
/// </summary>
[Serializable]
public class AssetBundleCacheInfo
{
    public string Name;
    public string Url;
    public string Hash;
    public int Version;

    public static AssetBundleCacheInfo Create(string name, string url, string hash, int version)
    {
        return new AssetBundleCacheInfo
        {
            Name = name,
            Url = url,
            Hash = hash,
            Version = version
        };
    }
}
