// Stand-in for UnityEngine.JsonUtility (Unity engine): JSON by Unity's rules, written over System.Text.Json and reflection.
// Fields only: public ones and non-public ones with [SerializeField], never [NonSerialized], static,
// readonly or const ones. Field types: primitives, string, enums (as numbers), [Serializable] classes
// and structs (nested at most 10 deep), one-dimensional arrays and List<T> of those. Unknown keys are
// ignored, missing keys leave the field as constructed, ISerializationCallbackReceiver is called.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            using (JsonDocument doc = Parse(json))
            {
                object target = Activator.CreateInstance(type, true);
                Populate(target, doc.RootElement, 0);
                return target;
            }
        }

        static JsonDocument Parse(string json)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json.TrimStart('\uFEFF'), new JsonDocumentOptions
                {
                    AllowTrailingCommas = true,
                    CommentHandling = JsonCommentHandling.Skip,
                });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            if (doc.RootElement.ValueKind != JsonValueKind.Object)
            {
                doc.Dispose();
                throw new ArgumentException("JSON must represent an object type.");
            }
            return doc;
        }

        // ---- which fields ----

        static FieldInfo[] SerializedFields(Type type)
        {
            return fieldCache.GetOrAdd(type, t =>
            {
                var chain = new List<Type>();
                for (Type c = t; c != null && c != typeof(object) && c != typeof(ValueType) && !IsEngineBase(c); c = c.BaseType)
                    chain.Insert(0, c);
                var fields = new List<FieldInfo>();
                foreach (Type c in chain)
                {
                    foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (!IsSerializableType(f.FieldType, true)) continue;
                        fields.Add(f);
                    }
                }
                return fields.ToArray();
            });
        }

        // The engine's own object classes (Object, Component, MonoBehaviour...) add no fields.
        static bool IsEngineBase(Type c)
        {
            return typeof(Object).IsAssignableFrom(c) && c.Assembly == typeof(Object).Assembly;
        }

        static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr) && t != typeof(char);
            if (t == typeof(string) || t.IsEnum) return true;
            Type element = CollectionElement(t);
            if (element != null) return allowCollection && IsSerializableType(element, false);
            return IsComposite(t);
        }

        static Type CollectionElement(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : typeof(void);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static bool IsComposite(Type t)
        {
            if (t.IsAbstract || t.IsInterface || t.IsPointer || t.ContainsGenericParameters) return false;
            // Fields that reference engine objects are skipped here, unlike Unity, which writes
            // such a reference as an object holding its instanceID.
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System"))) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // ---- reading ----

        static void Populate(object target, JsonElement obj, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                JsonElement el;
                if (!obj.TryGetProperty(f.Name, out el)) continue;
                object value;
                if (TryRead(el, f.FieldType, f.GetValue(target), depth, out value)) f.SetValue(target, value);
            }
            var receiver = target as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnAfterDeserialize();
        }

        static bool TryRead(JsonElement el, Type t, object existing, int depth, out object value)
        {
            value = null;
            switch (el.ValueKind)
            {
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return false;
                case JsonValueKind.String:
                    if (t != typeof(string)) return false;
                    value = el.GetString();
                    return true;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    if (t != typeof(bool)) return false;
                    value = el.GetBoolean();
                    return true;
                case JsonValueKind.Number:
                    return TryReadNumber(el, t, out value);
                case JsonValueKind.Array:
                    return TryReadCollection(el, t, depth, out value);
                case JsonValueKind.Object:
                    if (!IsComposite(t) || depth >= MaxDepth) return false;
                    value = existing ?? Activator.CreateInstance(t, true);
                    Populate(value, el, depth + 1);
                    return true;
            }
            return false;
        }

        static bool TryReadNumber(JsonElement el, Type t, out object value)
        {
            value = null;
            Type target = t.IsEnum ? Enum.GetUnderlyingType(t) : t;
            if (!target.IsPrimitive || target == typeof(bool) || target == typeof(char)) return false;

            if (target == typeof(float)) value = (float)el.GetDouble();
            else if (target == typeof(double)) value = el.GetDouble();
            else
            {
                long l;
                ulong ul;
                if (!el.TryGetInt64(out l))
                    l = el.TryGetUInt64(out ul) ? unchecked((long)ul) : (long)el.GetDouble();
                if (target == typeof(ulong)) value = el.TryGetUInt64(out ul) ? ul : unchecked((ulong)l);
                else if (target == typeof(long)) value = l;
                else if (target == typeof(int)) value = unchecked((int)l);
                else if (target == typeof(uint)) value = unchecked((uint)l);
                else if (target == typeof(short)) value = unchecked((short)l);
                else if (target == typeof(ushort)) value = unchecked((ushort)l);
                else if (target == typeof(byte)) value = unchecked((byte)l);
                else if (target == typeof(sbyte)) value = unchecked((sbyte)l);
                else return false;
            }
            if (t.IsEnum) value = Enum.ToObject(t, value);
            return true;
        }

        static bool TryReadCollection(JsonElement el, Type t, int depth, out object value)
        {
            value = null;
            Type element = CollectionElement(t);
            if (element == null || !IsSerializableType(element, false)) return false;
            var items = new List<object>();
            foreach (JsonElement item in el.EnumerateArray())
            {
                object v;
                if (!TryRead(item, element, null, depth, out v))
                    v = element.IsValueType ? Activator.CreateInstance(element) : (IsComposite(element) ? Activator.CreateInstance(element, true) : null);
                items.Add(v);
            }
            if (t.IsArray)
            {
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                value = array;
            }
            else
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object v in items) list.Add(v);
                value = list;
            }
            return true;
        }

        // ---- writing ----

        static void WriteObject(StringBuilder sb, object obj, bool pretty, int indent, int nesting)
        {
            var receiver = obj as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnBeforeSerialize();
            FieldInfo[] fields = SerializedFields(obj.GetType());
            if (fields.Length == 0 || nesting >= MaxDepth)
            {
                sb.Append("{}");
                return;
            }
            sb.Append('{');
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0) sb.Append(',');
                NewLine(sb, pretty, indent + 1);
                WriteString(sb, fields[i].Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, fields[i].GetValue(obj), fields[i].FieldType, pretty, indent + 1, nesting + 1);
            }
            NewLine(sb, pretty, indent);
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object value, Type t, bool pretty, int indent, int nesting)
        {
            if (t == typeof(string)) WriteString(sb, (string)value ?? "");
            else if (t == typeof(bool)) sb.Append((bool)value ? "true" : "false");
            else if (t.IsEnum) sb.Append(Convert.ToString(Convert.ChangeType(value, Enum.GetUnderlyingType(t)), CultureInfo.InvariantCulture));
            else if (t == typeof(float)) WriteReal(sb, ((float)value).ToString("R", CultureInfo.InvariantCulture));
            else if (t == typeof(double)) WriteReal(sb, ((double)value).ToString("R", CultureInfo.InvariantCulture));
            else if (t.IsPrimitive) sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (CollectionElement(t) != null)
            {
                Type element = CollectionElement(t);
                var items = (IList)value;
                if (items == null || items.Count == 0)
                {
                    sb.Append("[]");
                    return;
                }
                sb.Append('[');
                for (int i = 0; i < items.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    NewLine(sb, pretty, indent + 1);
                    WriteValue(sb, items[i], element, pretty, indent + 1, nesting);
                }
                NewLine(sb, pretty, indent);
                sb.Append(']');
            }
            else
            {
                // A null class field is written as a default-constructed instance.
                if (value == null) value = CreateOrNull(t);
                if (value == null) sb.Append("{}");
                else WriteObject(sb, value, pretty, indent, nesting);
            }
        }

        static object CreateOrNull(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return null; }
        }

        // Whole numbers keep a ".0" so that they read back as real numbers.
        static void WriteReal(StringBuilder sb, string s)
        {
            sb.Append(s);
            if (s.IndexOfAny(new[] { '.', 'E', 'e', 'N', 'I' }) < 0) sb.Append(".0");
        }

        static void NewLine(StringBuilder sb, bool pretty, int indent)
        {
            if (!pretty) return;
            sb.Append('\n');
            sb.Append(' ', indent * 4);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
