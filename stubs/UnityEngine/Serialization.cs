// Stand-in for the Unity engine (UnityEngine): serialized-field rules, Instantiate cloning and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        static readonly Type[] engineBases = { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(GameObject) };

        // Serialized: public or [SerializeField], not static/readonly/const/[NonSerialized], of a serializable type.
        // Stand-in classes (engine and plugin assemblies) also keep their private plain state.
        internal static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var fs)) return fs;
            var l = new List<FieldInfo>();
            for (var t = type; t != null && Array.IndexOf(engineBases, t) < 0; t = t.BaseType)
            {
                var asm = t.Assembly.GetName().Name;
                bool stub = asm == "UnityEngine" || asm == "Plugins";
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (stub || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && CanSerialize(f.FieldType))
                        l.Add(f);
            }
            return cache[type] = l.ToArray();
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static bool CanSerialize(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || IsList(t)) { var e = Element(t); return (!t.IsArray || t.GetArrayRank() == 1) && !e.IsArray && !IsList(e) && CanSerialize(e); }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsPointer || (t.Namespace ?? "").StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static void CopyFields(object src, object dst, Func<Object, Object> map, int depth)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, depth));
        }

        static object Copy(object v, Func<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map(o);
                case string _: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth), i);
                    return na;
                case IList list:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in list) nl.Add(Copy(e, map, depth));
                    return nl;
            }
            if (v.GetType().IsPrimitive || v.GetType().IsEnum || depth > 10) return v;
            var n = v.GetType().IsValueType ? v : Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                var n = (Object)Activator.CreateInstance(original.GetType(), true);
                Serializer.CopyFields(original, n, o => o, 0);
                n.name = original.name + "(Clone)";
                return n;
            }
            var map = new Dictionary<Object, Object>();
            var root = Tree(src, map);
            root.name = src.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component c && !(c is Transform))
                    Serializer.CopyFields(c, kv.Value, o => map.TryGetValue(o, out var r) ? r : o, 0);
            Transform t = root.transform, st = src.transform;
            if (pos.HasValue) { t.SetParentRaw(parent, false); t.position = pos.Value; t.rotation = rot.Value; }
            else if (parent is null || worldStays) { t.position = st.position; t.rotation = st.rotation; t.SetParentRaw(parent, true); }
            else t.SetParentRaw(parent, false);
            Engine.Refresh(root, true);
            return map[original];
        }

        static GameObject Tree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { activeSelfFlag = src.activeSelfFlag, layer = src.layer };
            map[src] = g;
            Transform t = g.transform, st = src.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = g.AddRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).enabledFlag = b.enabledFlag;
                map[c] = n;
            }
            foreach (var ch in st.children) Tree(ch.gameObject, map).transform.SetParentRaw(t, false);
            return g;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms)) WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrWhiteSpace(json)) return;
            using var doc = JsonDocument.Parse(json);
            ReadObject(doc.RootElement, objectToOverwrite);
        }

        static void WriteObject(Utf8JsonWriter w, object o, int depth)
        {
            w.WriteStartObject();
            foreach (var f in Serializer.Fields(o.GetType())) { w.WritePropertyName(f.Name); Write(w, f.GetValue(o), f.FieldType, depth); }
            w.WriteEndObject();
        }

        static void Write(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t)) { w.WriteStartObject(); w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0); w.WriteEndObject(); }
            else if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t.IsArray || Serializer.IsList(t))
            {
                w.WriteStartArray();
                if (v != null) foreach (var e in (IList)v) Write(w, e, Serializer.Element(t), depth);
                w.WriteEndArray();
            }
            else if (depth < 10) WriteObject(w, v ?? Activator.CreateInstance(t, true), depth + 1);
            else w.WriteNullValue();
        }

        static void ReadObject(JsonElement e, object target)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (var f in Serializer.Fields(target.GetType()))
            {
                if (!e.TryGetProperty(f.Name, out var p))
                {
                    bool found = false;
                    foreach (var a in f.GetCustomAttributes<FormerlySerializedAsAttribute>()) if (e.TryGetProperty(a.oldName, out p)) { found = true; break; }
                    if (!found) continue;
                }
                f.SetValue(target, Read(p, f.FieldType, f.GetValue(target)));
            }
        }

        static object Read(JsonElement e, Type t, object old)
        {
            old ??= t.IsValueType ? Activator.CreateInstance(t) : null;
            var k = e.ValueKind;
            // Object references are never read back here, so the field keeps its old value; Unity
            // restores them from the stored instanceID.
            if (typeof(Object).IsAssignableFrom(t)) return old;
            if (t == typeof(string)) return k == JsonValueKind.String ? e.GetString() : k == JsonValueKind.Null ? "" : e.GetRawText();
            if (t == typeof(bool)) return k == JsonValueKind.True || (k == JsonValueKind.Number && e.GetDouble() != 0) || (k != JsonValueKind.False && k != JsonValueKind.Number && (bool)old);
            if (t.IsEnum)
                return k == JsonValueKind.Number ? Enum.ToObject(t, e.GetInt64()) : k == JsonValueKind.String && Enum.TryParse(t, e.GetString(), true, out var ev) ? ev : old;
            if (t.IsPrimitive)
                return k != JsonValueKind.Number ? old : Convert.ChangeType(e.TryGetInt64(out long l) ? l : (object)e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t.IsArray || Serializer.IsList(t))
            {
                if (k != JsonValueKind.Array) return old;
                var et = Serializer.Element(t);
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (var item in e.EnumerateArray()) list.Add(Read(item, et, null));
                if (!t.IsArray) return list;
                var arr = Array.CreateInstance(et, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            if (k != JsonValueKind.Object) return old;
            var target = old ?? Activator.CreateInstance(t, true);
            ReadObject(e, target);
            return target;
        }
    }
}
