// Stand-in for UnityEngine.JsonUtility: Unity's serialization rules (fields only, [Serializable] types, no nulls), JSON through Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10; // Unity stops nesting serializable classes at this depth

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        // A string, number, enum or array at the top gives "{}", as in Unity; null gives "".
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            Type type = obj.GetType();
            JObject json = IsPlain(type) || ListElement(type) != null ? new JObject() : WriteObject(obj, type, 0);
            using (var text = new StringWriter())
            using (var writer = new JsonTextWriter(text))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                json.WriteTo(writer);
                writer.Flush();
                return text.ToString();
            }
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (IsPlain(type) || ListElement(type) != null || IsUnityObject(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            object obj = Create(type);
            obj = ReadObject(Parse(json), obj, type, 0);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            ReadObject(Parse(json), objectToOverwrite, objectToOverwrite.GetType(), 0);
        }

        static JObject Parse(string json)
        {
            try
            {
                return JObject.Parse(json ?? "");
            }
            catch (JsonException e)
            {
                // Only the "JSON parse error: " prefix matches Unity; the rest of the message is
                // Newtonsoft.Json's own wording, so it differs from Unity's text for the same bad
                // input.
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        // ---- which types and fields take part ----

        static bool IsPlain(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);
        }

        static bool IsUnityObject(Type t)
        {
            return typeof(Object).IsAssignableFrom(t);
        }

        // The engine's own value types (Vector2, Color, Rect, ...) and [Serializable] user classes and structs.
        static bool IsSerializableComposite(Type t)
        {
            if (IsPlain(t) || IsUnityObject(t) || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition) return false;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsValueType && t.Namespace == "UnityEngine" && t.Assembly == typeof(JsonUtility).Assembly) return true;
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System");
        }

        // The element type of T[] or List<T>, else null.
        static Type ListElement(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static bool IsSerializableType(Type t)
        {
            Type element = ListElement(t);
            if (element != null) return ListElement(element) == null && IsSerializableType(element);
            return IsPlain(t) || IsUnityObject(t) || IsSerializableComposite(t);
        }

        // Public or [SerializeField] instance fields, not readonly, not [NonSerialized], of serializable types; base class first.
        // Fields of the engine's own object classes (Object, Component, MonoBehaviour, ...) are not the user's data.
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (IsUnityObject(t) && t.Assembly == typeof(JsonUtility).Assembly) break;
                chain.Insert(0, t);
            }
            bool engineValue = type.IsValueType && type.Assembly == typeof(JsonUtility).Assembly;
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !engineValue) continue;
                    if (f.IsNotSerialized || !IsSerializableType(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
        }

        static object Create(Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---- writing ----

        static JObject WriteObject(object obj, Type type, int depth)
        {
            var json = new JObject();
            foreach (FieldInfo f in Fields(type))
            {
                JToken value = WriteValue(f.GetValue(obj), f.FieldType, depth + 1);
                if (value != null) json[f.Name] = value;
            }
            return json;
        }

        static JToken WriteValue(object value, Type type, int depth)
        {
            if (type == typeof(string)) return new JValue((string)value ?? "");
            if (type.IsEnum) return new JValue(Convert.ToInt64(value));
            if (IsPlain(type)) return new JValue(value);
            if (IsUnityObject(type))
            {
                var o = value as Object;
                return new JObject { ["instanceID"] = o == null ? 0 : o.GetInstanceID() };
            }
            Type element = ListElement(type);
            if (element != null)
            {
                var array = new JArray();
                if (value != null)
                    foreach (object item in (IEnumerable)value)
                    {
                        JToken token = WriteValue(item, element, depth);
                        if (token != null) array.Add(token);
                    }
                return array;
            }
            if (depth > MaxDepth) return null;
            return WriteObject(value ?? Create(type), type, depth);
        }

        // ---- reading ----

        // Fills obj's fields from json; fields the JSON lacks keep their value, but a null class, list or array becomes empty.
        static object ReadObject(JObject json, object obj, Type type, int depth)
        {
            foreach (FieldInfo f in Fields(type))
            {
                object current = f.GetValue(obj);
                JToken token = json != null ? json[f.Name] : null;
                object value = token != null ? ReadValue(token, f.FieldType, current, depth + 1) : Fill(current, f.FieldType, depth + 1);
                f.SetValue(obj, value);
            }
            return obj;
        }

        static object Fill(object current, Type type, int depth)
        {
            if (IsPlain(type) || IsUnityObject(type) || depth > MaxDepth) return current;
            if (ListElement(type) != null) return current ?? Create(type);
            return ReadObject(null, current ?? Create(type), type, depth);
        }

        static object ReadValue(JToken token, Type type, object current, int depth)
        {
            if (IsUnityObject(type)) return null; // instance ids of another run name nothing here
            if (type == typeof(string))
                return token.Type == JTokenType.Null ? current : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
            if (type.IsEnum)
            {
                if (token.Type == JTokenType.Integer) return Enum.ToObject(type, (long)token);
                // Enum fields are also read from their names here, without regard to case, whereas
                // Unity reads enums only from integers.
                if (token.Type == JTokenType.String && Enum.TryParse(type, (string)token, true, out object parsed)) return parsed;
                return current;
            }
            if (IsPlain(type))
            {
                try { return token.ToObject(type); }
                catch (Exception) { return current; }
            }
            Type element = ListElement(type);
            if (element != null)
            {
                var items = new List<object>();
                if (token is JArray array)
                    foreach (JToken item in array)
                        items.Add(ReadValue(item, element, null, depth) ?? (element.IsValueType ? Create(element) : null));
                if (type.IsArray)
                {
                    Array result = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) result.SetValue(items[i], i);
                    return result;
                }
                var list = (IList)Create(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (depth > MaxDepth) return current;
            return ReadObject(token as JObject, current ?? Create(type), type, depth);
        }
    }
}
