// Stand-in for Unity's JsonUtility, with Unity's rules: the public and [SerializeField] fields of an
// object, base class first, in declaration order; nested [Serializable] classes, lists and arrays;
// no properties or dictionaries. A null string is written as "", a null nested object as {}, a null
// list as []; keys missing from the text keep the field's value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        /// <summary>
        /// prettyPrint is ignored and the text is always compact, unlike Unity, which indents the
        /// output when it is true.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException ex) { throw new ArgumentException("JSON parse error: " + ex.Message, ex); }
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            // Any type is built here, including subclasses of UnityEngine.Object, unlike Unity's
            // FromJson, which throws for MonoBehaviour and ScriptableObject types and points to
            // FromJsonOverwrite.
            var obj = Activator.CreateInstance(type, true);
            ReadObject(doc.RootElement, obj);
            return obj;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType));
        }

        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || Element(t) is Type e && !IsList(e) && Serializable(e)
            || !IsList(t) && t != typeof(object) && (t.IsValueType || t.IsClass) && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IDictionary).IsAssignableFrom(t);
        static bool IsList(Type t) => t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static void WriteObject(StringBuilder sb, object obj)
        {
            sb.Append('{');
            bool first = true;
            foreach (var f in Fields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append(JsonSerializer.Serialize(f.Name)).Append(':');
                WriteValue(sb, f.FieldType, f.GetValue(obj));
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, Type type, object value)
        {
            if (type == typeof(string)) sb.Append(JsonSerializer.Serialize((string)value ?? ""));
            else if (type == typeof(bool)) sb.Append((bool)value ? "true" : "false");
            else if (type.IsEnum) sb.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
            else if (type == typeof(float)) sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(double)) sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type.IsPrimitive) sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (Element(type) is Type e)
            {
                sb.Append('[');
                int i = 0;
                foreach (var item in (IEnumerable)value ?? new object[0]) { if (i++ > 0) sb.Append(','); WriteValue(sb, e, item); }
                sb.Append(']');
            }
            else WriteObject(sb, value ?? Activator.CreateInstance(type, true));
        }

        static void ReadObject(JsonElement el, object obj)
        {
            foreach (var f in Fields(obj.GetType()))
                if (el.TryGetProperty(f.Name, out var v)) f.SetValue(obj, ReadValue(v, f.FieldType, f.GetValue(obj)));
        }

        static object ReadValue(JsonElement v, Type type, object current)
        {
            switch (v.ValueKind)
            {
                case JsonValueKind.Null:
                    return type.IsValueType ? current : type == typeof(string) ? null : current;
                case JsonValueKind.String when type == typeof(string):
                    return v.GetString();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return type == typeof(bool) ? v.GetBoolean() : type == typeof(string) ? v.GetRawText() : current;
                case JsonValueKind.Number:
                case JsonValueKind.String:
                    if (type == typeof(string)) return v.GetRawText();
                    var text = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
                    if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return current;
                    if (type == typeof(bool)) return d != 0;
                    if (type.IsEnum) return Enum.ToObject(type, (long)d);
                    if (type.IsPrimitive) return Convert.ChangeType(type == typeof(float) || type == typeof(double) ? d : Math.Truncate(d), type, CultureInfo.InvariantCulture);
                    return current;
                case JsonValueKind.Array when Element(type) is Type e:
                    var items = v.EnumerateArray().Select(x => ReadValue(x, e, e.IsValueType ? Activator.CreateInstance(e) : null)).ToList();
                    if (type.IsArray) { var arr = Array.CreateInstance(e, items.Count); for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i); return arr; }
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var i in items) list.Add(i);
                    return list;
                case JsonValueKind.Object when Element(type) == null && type != typeof(string) && !type.IsPrimitive:
                    var obj = current ?? Activator.CreateInstance(type, true);
                    ReadObject(v, obj);
                    return obj;
                default:
                    return current;
            }
        }
    }
}
