// Stand-in for UnityEngine.Resources (Unity engine): assets loaded by path from the Resources folder
// copied beside the game. A path names a file without its last extension. Prefabs (.prefab) and
// ScriptableObjects (.asset) are plain JSON (see Serialization.cs); art is a blank placeholder of
// the asked type; any other file is a TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static Dictionary<string, List<string>> index;
        static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void ClearCache() { cache.Clear(); }

        static Dictionary<string, List<string>> Index()
        {
            if (index != null) return index;
            index = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            if (Directory.Exists(root))
                foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string relative = Path.GetRelativePath(root, file).Replace('\\', '/');
                    string key = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
                    if (!index.TryGetValue(key, out List<string> files)) index[key] = files = new List<string>();
                    files.Add(relative);
                }
            return index;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!Index().TryGetValue(path, out List<string> files)) return null;
            foreach (string file in files)
            {
                Object asset = LoadFile(file, systemTypeInstance);
                if (asset != null) return asset;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = path.TrimEnd('/') + "/";
            return Index().Where(e => path == "" || e.Key.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                .OrderBy(e => e.Key, StringComparer.Ordinal)
                .SelectMany(e => e.Value).Select(file => LoadFile(file, typeof(T))).OfType<T>().ToArray();
        }

        // Built-in resources ship with the engine, not in Resources; the one the game asks for, the
        // Arial font, is a blank placeholder here, the same object for each call.
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            if (path != "Arial.ttf") return null;
            if (!cache.TryGetValue("builtin|" + path, out Object asset) || asset == null)
                cache["builtin|" + path] = asset = new Font { name = "Arial" };
            return asset as T;
        }

        static Object LoadFile(string file, Type type)
        {
            string key = file + "|" + KindOf(file, type).FullName;
            if (!cache.TryGetValue(key, out Object asset) || asset == null)
            {
                asset = LoadFromBytes(file, File.ReadAllBytes(Path.Combine(root, file)), type);
                if (asset == null) return null;
                cache[key] = asset;
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        static Type KindOf(string file, Type asked)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab": return typeof(GameObject);
                case ".asset": return typeof(ScriptableObject);
                case ".png": case ".jpg": case ".jpeg": case ".psd": case ".tga":
                    return asked == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D);
                case ".wav": case ".mp3": case ".ogg": return typeof(AudioClip);
                case ".ttf": case ".otf": return typeof(Font);
                case ".mat": return typeof(Material);
                case ".shader": return typeof(Shader);
                default: return typeof(TextAsset);
            }
        }

        /// <summary>Turns one asset file's content into an object of the asked type, or null (AssetBundle uses it too).</summary>
        internal static Object LoadFromBytes(string assetPath, byte[] data, Type type)
        {
            Type kind = KindOf(assetPath, type);
            // Asking for a component type from a prefab ends here with null, because GameObject
            // and the component type derive from neither one another; Unity's Resources.Load
            // instead returns that component from the prefab's root object.
            if (!type.IsAssignableFrom(kind) && !kind.IsAssignableFrom(type)) return null;
            string name = Path.GetFileNameWithoutExtension(assetPath);
            Object asset;
            if (kind == typeof(GameObject))
                asset = Serialization.ReadPrefab(JsonDocument.Parse(data).RootElement);
            else if (kind == typeof(ScriptableObject))
                asset = Serialization.ReadAsset(JsonDocument.Parse(data).RootElement, name);
            else if (kind == typeof(TextAsset))
                asset = new TextAsset(data);
            else
                asset = (Object)Activator.CreateInstance(kind);
            asset.name = name;
            return type.IsInstanceOfType(asset) ? asset : null;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        /// <summary>
        /// Only the constructor runs here, unlike Unity, whose CreateInstance also calls the new
        /// object's Awake and OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset(byte[] data) { this.data = data; }

        public string text { get { return System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }

        public byte[] bytes { get { return data; } }

        public override string ToString() { return text; }
    }
}
