// Stand-in for UnityEngine.JsonUtility: Unity's field rules (public or [SerializeField] fields of [Serializable] types,
// arrays, List<T>, enums as int) mapped by reflection; System.Text.Json does the parsing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// FromJson parses the text with System.Text.Json and then fills the fields of [Serializable]
    /// types by reflection, starting with the base class.
    /// </summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            using JsonDocument doc = JsonDocument.Parse(json);
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            return (T)Read(doc.RootElement, typeof(T), null);
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        static bool IsComposite(Type t) => !t.IsPrimitive && !t.IsEnum && t.IsDefined(typeof(SerializableAttribute), false)
            && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t);
        /// <summary>
        /// Nested containers such as int[][] or List&lt;List&lt;int&gt;&gt; count as supported here
        /// and are read. Unity's serializer does not support nested container types and skips such
        /// fields.
        /// </summary>
        static bool Supported(Type t) => t == typeof(string) || t.IsPrimitive || t.IsEnum || IsComposite(t)
            || ((t.IsArray && t.GetArrayRank() == 1 || IsList(t)) && Supported(Element(t)));

        // Serialized fields, base class first: public or [SerializeField], not static/readonly/[NonSerialized].
        static IEnumerable<FieldInfo> Fields(Type t)
        {
            if (t.BaseType != null && IsComposite(t.BaseType))
                foreach (FieldInfo f in Fields(t.BaseType)) yield return f;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Supported(f.FieldType))
                    yield return f;
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static object Read(JsonElement e, Type t, object current)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? current : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive)
                return e.TryGetInt64(out long l) ? Convert.ChangeType(l, t) : Convert.ChangeType(e.GetDouble(), t);
            if (t.IsArray || IsList(t))
            {
                if (e.ValueKind != JsonValueKind.Array) return current;
                Type et = Element(t);
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item, et, et.IsValueType ? Activator.CreateInstance(et) : null));
                if (!t.IsArray) return list;
                Array a = Array.CreateInstance(et, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            if (e.ValueKind != JsonValueKind.Object) return current;
            object o = current ?? New(t);
            foreach (FieldInfo f in Fields(t))
                if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(o, Read(v, f.FieldType, f.GetValue(o)));
            (o as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return o;
        }
    }
}
