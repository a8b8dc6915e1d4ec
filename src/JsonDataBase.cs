/*
 * Loads configuration JSON into one ColorfillPreference and one BallProductContentsInfo, held by a
 * singleton. InitWith parses each asset's JsonDataType header first to pick the target class. Init
 * loads both classes from fixed Resources paths instead. In both cases, a parse that yields null
 * falls back to a new empty instance.
 */
using System;
using UnityEngine;

public sealed class JsonDataBase
{
    /// <summary>
    /// Tag stored in each JSON asset that names the class it deserializes into.
    /// </summary>
    [Serializable]
    public enum JsonDataTypeTraits
    {
        Unknown,
        ColorfillPreference,
        BallProductContentsInfo,
    }

    /// <summary>
    /// Reads only the header fields both data classes share, so one parse of any asset decides
    /// which class to build.
    /// </summary>
    [Serializable]
    public class OriginType
    {
        public JsonDataTypeTraits JsonDataType;
        public int Version;
    }

    public JsonDataBase()
    {
    }

    public static JsonDataBase GetInstance()
    {
        return Singleton<JsonDataBase>.Instance;
    }

    public ColorfillPreference ColorfillPreference { get; private set; }
    public BallProductContentsInfo BallProductContentsInfo { get; private set; }

    /// <summary>
    /// Each element must be a TextAsset. Assets tagged Unknown, or with no matching case, are
    /// skipped. A later asset of the same type replaces an earlier one.
    /// </summary>
    public void InitWith(UnityEngine.Object[] jsonToLoad)
    {
        Array.ForEach(jsonToLoad, elem =>
        {
            TextAsset textAsset = elem as TextAsset;
            var origin = JsonUtility.FromJson<OriginType>(textAsset.text);

            if (origin == null)
            {
                return;
            }

            switch (origin.JsonDataType)
            {
                case JsonDataTypeTraits.ColorfillPreference:
                    ColorfillPreference = Create<ColorfillPreference>(textAsset.text);
                    break;

                case JsonDataTypeTraits.BallProductContentsInfo:
                    BallProductContentsInfo = Create<BallProductContentsInfo>(textAsset.text);
                    break;
            }
        });
    }

    public void Init()
    {
        BallProductContentsInfo = CreateFromAsset<BallProductContentsInfo>("Data/JsonData/ball_product_contents_info.json");
        ColorfillPreference = CreateFromAsset<ColorfillPreference>("Data/JsonData/colofill_preference.json");
    }

    private T CreateFromAsset<T>(string assetPath) where T : new()
    {
        T createdInstance;
        TextAsset textAsset = Resources.Load(assetPath) as TextAsset;

        if (textAsset != null)
            createdInstance = Create<T>(textAsset.text);
        else
        {
            // For a reference type, a missing asset gives a new default instance. For example,
            // BallProductContentsInfo ends up with null arrays and Version 0.
            createdInstance = default(T) == null ? new T() : default(T);
        }

        return createdInstance;
    }

    private T Create<T>(string json) where T : new()
    {
        T createdInstance = JsonUtility.FromJson<T>(json);
        return createdInstance == null ? (default(T) == null ? new T() : default(T)) : createdInstance;
    }
}
