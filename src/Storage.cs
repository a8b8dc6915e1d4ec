/*
 * Saves any serializable object in PlayerPrefs. Storage turns it into bytes with BinaryFormatter
 * and stores them as a Base64 string; Load reverses this. Each public method first makes sure a
 * one-time Init has set the Mono reflection serializer variable. StorageExample1 shows round trips
 * for custom classes and for boxed primitives.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using UnityEngine;

// Execution Example
public class StorageExample1 : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Classes passed to Storage need [Serializable] for BinaryFormatter to accept them.
    /// </summary>
    [Serializable]
    class ExampleSettingData1
    {
        public float Volume;
        public int Score;
        public string Name;
    }

    [Serializable]
    class ExampleStorage1
    {
        public string ID = "DefaultItemID";
        public int Cost = 100;

        public void SetData(string target_id, int target_cost)
        {
            this.ID = target_id;
            this.Cost = target_cost;
        }
    }

    private void Start()
    {
        // Sample code for storing customized data.
        var sampleData = new ExampleSettingData1();
        sampleData.Name = "John Doe";
        sampleData.Score = 12345;
        sampleData.Volume = 1f;
        Storage.Save("data1", sampleData);

        // Sample code for loading customized setting data.
        var loadedData = Storage.Load("data1") as ExampleSettingData1;

        // Sample code for storing non-setting customized data.
        var item = new ExampleStorage1();
        Storage.Save("item1", item);

        // Sample code for loading customized item data.
        var loadedItem = Storage.Load("item1") as ExampleStorage1;

        // Sample code for storing simple floating point number
        const float pi = 3.141592f;
        const int temp = 42;
        Storage.Save("pi", pi);
        Storage.Save("temp", temp);

        // Sample code for loading stored simple data
        var loadedPi = (float)Storage.Load("pi");
        var loadedTemp = (int)Storage.Load("temp");
    }
}

// Data manager using BinaryFormatter
public static class Storage
{
    private static bool Inited = false;

    /// <summary>
    /// The variable is set before the first serialization so that later BinaryFormatter use picks
    /// it up.
    /// </summary>
    private static void Init()
    {
        // http://blogs.unity3d.com/2015/10/22/spotlight-on-serialization/
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
    }

    public static bool Exist(string key)
    {
        if (!Inited)
        {
            Init();
            Inited = true;
        }

        return PlayerPrefs.HasKey(key);
    }

    public static void Remove(string key)
    {
        if (!Inited)
        {
            Init();
            Inited = true;
        }

        // Removing a missing key does nothing.
        if (Exist(key))
            PlayerPrefs.DeleteKey(key);
    }

    public static void Save(string key, object data)
    {
        if (!Inited)
        {
            Init();
            Inited = true;
        }

        using (MemoryStream memoryStream = new MemoryStream())
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(memoryStream, data);
            memoryStream.Flush();
            memoryStream.Position = 0;
            // Base64 turns the binary bytes into text that PlayerPrefs.SetString can hold.
            PlayerPrefs.SetString(key, Convert.ToBase64String(memoryStream.ToArray()));
        }
    }

    public static object Load(string key)
    {
        if (!Inited)
        {
            Init();
            Inited = true;
        }

        // A missing key returns null instead of throwing, which SecureTimestamp.Load and Load<T>
        // rely on.
        if (Exist(key))
        {
            byte[] bytes = Convert.FromBase64String(PlayerPrefs.GetString(key));
            using (MemoryStream memoryStream = new MemoryStream(bytes))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                memoryStream.Seek(0, SeekOrigin.Begin);
                return formatter.Deserialize(memoryStream);
            }
        }
        else
            return null;
    }

    public static T Load<T>(string key) where T : class
    {
        object data = Load(key);
        if (data != null)
            return data as T;
        return null;
    }
}
