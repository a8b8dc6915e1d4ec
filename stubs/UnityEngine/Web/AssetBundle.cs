// Stand-in for UnityEngine.AssetBundle (Unity engine): a ZIP archive of asset files in the Resources folder's plain formats, turned into objects by Resources.LoadFromBytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly List<KeyValuePair<string, byte[]>> entries = new List<KeyValuePair<string, byte[]>>();
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        bool unloaded;

        AssetBundle()
        {
        }

        // Checks the data without making an object, so it is safe off the main thread.
        internal static bool IsBundle(byte[] data)
        {
            return ReadEntries(data) != null;
        }

        // Null when data is not a ZIP archive.
        internal static AssetBundle FromBytes(byte[] data, string bundleName)
        {
            List<KeyValuePair<string, byte[]>> files = ReadEntries(data);
            if (files == null) return null;
            AssetBundle bundle = new AssetBundle();
            bundle.name = bundleName;
            bundle.entries.AddRange(files);
            return bundle;
        }

        static List<KeyValuePair<string, byte[]>> ReadEntries(byte[] data)
        {
            if (data == null || data.Length < 4 || data[0] != 'P' || data[1] != 'K') return null;
            List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
            try
            {
                using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        string path = entry.FullName.Replace('\\', '/');
                        if (path.EndsWith("/")) continue;
                        using (Stream s = entry.Open())
                        using (MemoryStream m = new MemoryStream())
                        {
                            s.CopyTo(m);
                            files.Add(new KeyValuePair<string, byte[]>(path, m.ToArray()));
                        }
                    }
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
            return files;
        }

        // Every asset of the bundle that is an object of type (or a subclass). Each file is read once, as its own kind, and the same object is returned again later.
        public Object[] LoadAllAssets(Type type)
        {
            List<Object> found = new List<Object>();
            if (unloaded) return found.ToArray();
            foreach (KeyValuePair<string, byte[]> entry in entries)
            {
                Object obj;
                if (!loaded.TryGetValue(entry.Key, out obj))
                {
                    obj = Resources.LoadFromBytes(entry.Key, entry.Value, typeof(Object));
                    loaded[entry.Key] = obj;
                }
                if (obj != null && type.IsInstanceOfType(obj)) found.Add(obj);
            }
            return found.ToArray();
        }

        // unloadAllLoadedObjects destroys the objects loaded from it; otherwise they stay usable.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object obj in loaded.Values)
                    if (obj != null) Object.Destroy(obj);
            }
            loaded.Clear();
            entries.Clear();
            unloaded = true;
        }
    }
}
