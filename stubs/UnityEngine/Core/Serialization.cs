// Stand-in for Unity's serialization of scenes, prefabs and assets (Unity engine): which fields are
// serialized, Instantiate's copy of a hierarchy, and the reading of this project's plain JSON assets.
// Prefab: { "name", "tag", "layer", "active", "components": [ { "type", "enabled", "fields": {..} } ], "children": [..] };
// a child { "prefab": "Resources/path" } is a copy of that prefab. In a scene's root prefab a field
// { "scene": "Root/Child" } (or a list of such paths) names an object of another root of the scene.
// Asset:  { "type", "fields": {..} }. A field value { "ref": "Child/Path" } names an object of the same
// prefab ("" is its root); { "asset": "Resources/path" } names an asset; a UnityEvent takes
// { "calls": [ { "target": "Child/Path", "method": "Name", "argument": .. } ] }.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        static bool IsCoreType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(object);
        }

        static bool IsStandIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static bool IsSerializableType(Type t)
        {
            // A field declared as object counts as serialized here, so a clone gets a copy of its
            // value; Unity's serializer skips plain System.Object fields.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(object) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            // The element type goes through the same test, so a jagged array such as int[][]
            // passes here, though Unity does not serialize arrays of arrays.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            // Likewise List<List<int>> passes here, while Unity does not serialize a list or array
            // nested directly in another.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System")) return false;
            // Any struct outside the System namespaces passes even without [Serializable]; Unity
            // needs that attribute on custom structs as it does on classes.
            return t.IsValueType || t.IsSerializable || IsStandIn(t);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (!f.IsInitOnly && !f.IsNotSerialized && IsSerializableType(f.FieldType)
                        && (f.IsPublic || IsStandIn(t) || f.IsDefined(typeof(SerializeField), true)))
                        yield return f;
        }

        static MemberInfo FindMember(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Declared);
                if (f != null) return f;
            }
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, Declared);
                if (p != null && p.CanWrite) return p;
            }
            return null;
        }

        internal static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out Type found)) return found;
            if (typeCache.Count == 0)
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    foreach (AssemblyName reference in a.GetReferencedAssemblies())
                        try { Assembly.Load(reference); } catch (System.IO.IOException) { }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                found = types.FirstOrDefault(t => t.FullName == name) ?? types.FirstOrDefault(t => t.Name == name && !t.IsNested);
                if (found != null && typeof(Object).IsAssignableFrom(found)) break;
                if (found != null && found.FullName == name) break;
            }
            if (found == null) throw new InvalidOperationException("Unknown type in asset data: " + name);
            return typeCache[name] = found;
        }

        // Unity's deserializer uses a parameterless constructor when there is one, else none at all.
        static object NewInstance(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        static void Notify(object target, bool afterDeserialize)
        {
            if (target is ISerializationCallbackReceiver receiver)
            {
                if (afterDeserialize) receiver.OnAfterDeserialize(); else receiver.OnBeforeSerialize();
            }
        }

        // ----- Instantiate -----

        internal static GameObject CloneHierarchy(GameObject source, Transform parent, bool worldSpace)
        {
            var map = new Dictionary<object, object>();
            GameObject clone = CloneStructure(source, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc)
                {
                    Notify(sc, false);
                    CopyFields(sc, pair.Value, map);
                    Notify(pair.Value, true);
                    if (sc is Behaviour sb) ((Behaviour)pair.Value).enabledValue = sb.enabledValue;
                }
            if (parent != null) clone.transform.SetParent(parent, worldSpace);
            return clone;
        }

        static GameObject CloneStructure(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, true) { tag = source.tag, layer = source.layer };
            go.activeSelfValue = source.activeSelf;
            map[source] = go;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                map[c] = go.AddComponent(c.GetType(), false);
            }
            foreach (SceneRef r in source.sceneRefs)
                go.sceneRefs.Add(new SceneRef { target = (Component)map[r.target], member = r.member, paths = r.paths });
            source.transform.CopyLocalTo(go.transform);
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneStructure(child.gameObject, map);
                childClone.transform.SetParent(go.transform, false);
            }
            return go;
        }

        internal static Object CloneAsset(Object original)
        {
            var copy = (Object)NewInstance(original.GetType());
            var map = new Dictionary<object, object> { { original, copy } };
            Notify(original, false);
            CopyFields(original, copy, map);
            Notify(copy, true);
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map));
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (!IsSerializableType(value.GetType())) return null;
            object result = NewInstance(value.GetType());
            Notify(value, false);
            CopyFields(value, result, map);
            Notify(result, true);
            return result;
        }

        // ----- References across a scene's roots: { "scene": "Root/Child" } or { "scene": [ .. ] } -----

        internal class SceneRef { public Component target; public MemberInfo member; public string[] paths; }

        internal static void ResolveSceneRefs(GameObject go, List<GameObject> roots)
        {
            foreach (SceneRef r in go.sceneRefs)
            {
                Type type = r.member is FieldInfo f ? f.FieldType : ((PropertyInfo)r.member).PropertyType;
                Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : type;
                var found = new List<object>();
                foreach (string path in r.paths)
                {
                    string[] names = path.Split('/');
                    GameObject root = roots.FirstOrDefault(x => x.name == names[0]);
                    Transform t = root == null ? null : names.Length == 1 ? root.transform : root.transform.Find(string.Join("/", names.Skip(1)));
                    if (t == null) throw new InvalidOperationException("No object at " + path + " in the scene");
                    found.Add(element == typeof(GameObject) ? t.gameObject : (object)t.gameObject.GetComponent(element));
                }
                object value = found[0];
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, found.Count);
                    for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
                    value = array;
                }
                else if (type != element)
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (object o in found) list.Add(o);
                    value = list;
                }
                if (r.member is FieldInfo field) field.SetValue(r.target, value); else ((PropertyInfo)r.member).SetValue(r.target, value);
            }
            go.sceneRefs.Clear();
            foreach (Transform child in go.transform.children) ResolveSceneRefs(child.gameObject, roots);
        }

        // ----- Reading assets -----

        class PrefabContext
        {
            public GameObject root;
            public readonly List<KeyValuePair<object, JsonElement>> pending = new List<KeyValuePair<object, JsonElement>>();
        }

        internal static GameObject ReadPrefab(JsonElement json)
        {
            var context = new PrefabContext();
            context.root = ReadStructure(json, context);
            foreach (var pair in context.pending) ReadFields(pair.Key, pair.Value, context);
            foreach (Component c in context.root.GetComponentsInChildren<Component>(true)) FillDefaults(c, 0);
            return context.root;
        }

        // As Unity's deserializer does, a serialized field that the data leaves out is not null: a
        // string is empty, an array or list is empty, a serializable class is a new instance.
        static void FillDefaults(object target, int depth)
        {
            // Filling stops once depth passes 7, whereas Unity's serializer goes down to its
            // nesting limit of ten levels.
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (IsStandIn(f.DeclaringType)) continue;
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (value == null)
                {
                    if (t == typeof(string)) value = "";
                    else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (typeof(IList).IsAssignableFrom(t)) value = Activator.CreateInstance(t);
                    else if (t.IsClass && !t.IsAbstract && t != typeof(object) && !typeof(Object).IsAssignableFrom(t)) value = NewInstance(t);
                    else continue;
                    f.SetValue(target, value);
                }
                if (value is IList list)
                {
                    foreach (object item in list)
                        if (item != null && !(item is Object) && !(item is string) && !item.GetType().IsValueType) FillDefaults(item, depth + 1);
                }
                else if (!t.IsValueType && !(value is string) && !(value is Object)) FillDefaults(value, depth + 1);
            }
        }

        static GameObject ReadStructure(JsonElement json, PrefabContext context)
        {
            var go = new GameObject(Str(json, "name") ?? "GameObject", true);
            if (json.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (json.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
            if (json.TryGetProperty("active", out JsonElement active)) go.activeSelfValue = active.GetBoolean();
            if (json.TryGetProperty("components", out JsonElement components))
                foreach (JsonElement c in components.EnumerateArray())
                {
                    Type type = FindType(Str(c, "type"));
                    Component component = go.AddComponent(type, false);
                    if (c.TryGetProperty("enabled", out JsonElement enabled) && component is Behaviour b) b.enabledValue = enabled.GetBoolean();
                    if (c.TryGetProperty("fields", out JsonElement fields)) context.pending.Add(new KeyValuePair<object, JsonElement>(component, fields));
                }
            if (json.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray())
                    (child.TryGetProperty("prefab", out JsonElement nested) ? ReadNested(child, nested.GetString())
                        : ReadStructure(child, context)).transform.SetParent(go.transform, false);
            return go;
        }

        // A child { "prefab": "Resources/path", "name"?, "active"? } is a copy of another prefab.
        static GameObject ReadNested(JsonElement json, string path)
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            if (prefab == null) throw new InvalidOperationException("No prefab at " + path);
            GameObject go = CloneHierarchy(prefab, null, false);
            go.name = Str(json, "name") ?? prefab.name;
            if (json.TryGetProperty("active", out JsonElement active)) go.activeSelfValue = active.GetBoolean();
            return go;
        }

        internal static ScriptableObject ReadAsset(JsonElement json, string name)
        {
            Type type = FindType(Str(json, "type"));
            var asset = (ScriptableObject)NewInstance(type);
            asset.name = name;
            if (json.TryGetProperty("fields", out JsonElement fields)) ReadFields(asset, fields, null);
            FillDefaults(asset, 0);
            return asset;
        }

        static string Str(JsonElement json, string key)
        {
            return json.TryGetProperty(key, out JsonElement v) ? v.GetString() : null;
        }

        static void ReadFields(object target, JsonElement fields, PrefabContext context)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                MemberInfo member = FindMember(target.GetType(), p.Name);
                if (p.Value.ValueKind == JsonValueKind.Object && p.Value.TryGetProperty("scene", out JsonElement scene) && target is Component c)
                {
                    c.gameObject.sceneRefs.Add(new SceneRef { target = c, member = member,
                        paths = scene.ValueKind == JsonValueKind.Array ? scene.EnumerateArray().Select(e => e.GetString()).ToArray() : new[] { scene.GetString() } });
                    continue;
                }
                // A JSON name that matches no field or writable property throws, whereas Unity's
                // deserializer drops data for fields a type no longer has; FindMember also accepts
                // private fields and properties that Unity would not serialize.
                if (member is FieldInfo f) f.SetValue(target, ReadValue(p.Value, f.FieldType, f.GetValue(target), context));
                else if (member is PropertyInfo prop) prop.SetValue(target, ReadValue(p.Value, prop.PropertyType, prop.CanRead ? prop.GetValue(target) : null, context));
                else throw new InvalidOperationException("No field " + p.Name + " on " + target.GetType().Name);
            }
            Notify(target, true);
        }

        static Object Resolve(JsonElement json, Type type, PrefabContext context)
        {
            if (json.TryGetProperty("asset", out JsonElement asset)) return Resources.Load(asset.GetString(), type);
            return Resolve(json.GetProperty("ref").GetString(), type, context);
        }

        static Object Resolve(string path, Type type, PrefabContext context)
        {
            Transform t = path == "" ? context.root.transform : context.root.transform.Find(path);
            if (t == null) throw new InvalidOperationException("No object at " + path + " in prefab " + context.root.name);
            if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
            return t.gameObject.GetComponent(type);
        }

        static object ReadValue(JsonElement json, Type type, object existing, PrefabContext context)
        {
            switch (json.ValueKind)
            {
                case JsonValueKind.Null: return null;
                case JsonValueKind.String:
                    if (type.IsEnum) return Enum.Parse(type, json.GetString());
                    if (typeof(Object).IsAssignableFrom(type)) return Resources.Load(json.GetString(), type);
                    return Convert.ChangeType(json.GetString(), type);
                case JsonValueKind.Number:
                    if (type.IsEnum) return Enum.ToObject(type, json.GetInt64());
                    return Convert.ChangeType(json.GetDouble(), type);
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return json.GetBoolean();
                case JsonValueKind.Array:
                    Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    var items = json.EnumerateArray().Select(e => ReadValue(e, element, null, context)).ToList();
                    if (type.IsArray)
                    {
                        Array array = Array.CreateInstance(element, items.Count);
                        for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                        return array;
                    }
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (object item in items) list.Add(item);
                    return list;
            }
            if (typeof(Object).IsAssignableFrom(type)) return Resolve(json, type, context);
            object target = existing ?? NewInstance(type);
            if (json.TryGetProperty("calls", out JsonElement calls) && context != null)
            {
                MethodInfo add = type.GetMethod("AddPersistentCall");
                foreach (JsonElement call in calls.EnumerateArray())
                {
                    object argument = call.TryGetProperty("argument", out JsonElement arg) ? ReadArgument(arg) : null;
                    add.Invoke(target, new object[] { Resolve(Str(call, "target"), typeof(GameObject), context), Str(call, "method"), argument });
                }
                return target;
            }
            ReadFields(target, json, context);
            return target;
        }

        static object ReadArgument(JsonElement arg)
        {
            switch (arg.ValueKind)
            {
                case JsonValueKind.Number: return arg.TryGetInt32(out int i) ? (object)i : (float)arg.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return arg.GetString();
            }
        }
    }
}
