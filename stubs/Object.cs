// Stand-in for Unity: Object, with fake null, Destroy, Instantiate and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        // Takes effect at the end of the frame (or t seconds later); outside a frame, at the end of the next Step.
        public static void Destroy(Object obj, float t = 0)
        {
            if (!(obj is null)) StandIn.doomed.Add((obj, Time.Now + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed || o is Transform) return;
            var g = o as GameObject;
            if (!(g is null)) { g.activeSelf = false; g.Refresh(); }
            else if (o is MonoBehaviour m) { m.StopAllCoroutines(); m.SetOn(false); }
            var parts = g is null ? new List<Object> { o } : g.Tree().SelectMany(x => x.components.Append<Object>(x)).ToList();
            foreach (var p in parts) if (p is MonoBehaviour b && b.awoken) b.Call("OnDestroy");
            foreach (var p in parts)
            {
                p.destroyed = true;
                if (p is GameObject x) GameObject.all.Remove(x);
                else if (p is Component c) c.gameObject.components.Remove(c);
                if (p is MonoBehaviour b) MonoBehaviour.all.Remove(b);
            }
            g?.transform.Link(null);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, default, default);

        static T Clone<T>(T original, Transform parent, bool pose, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go is null)
            {
                var o = (Object)Activator.CreateInstance(original.GetType(), true);
                o.name = original.name + "(Clone)";
                CopyFields(original, o, map);
                return (T)o;
            }
            var root = Copy(go, map);
            root.name += "(Clone)";
            foreach (var p in map) if (p.Key is Component) CopyFields(p.Key, p.Value, map);
            var t = root.transform;
            t.Link(parent);
            if (pose) { t.position = position; t.rotation = rotation; }
            else if (parent is null) { t.position = go.transform.position; t.rotation = go.transform.rotation; }
            root.Refresh();
            return (T)map[original];
        }

        // The tree with fresh components (parameterless ctors, not woken yet) and the same local poses.
        static GameObject Copy(GameObject g, Dictionary<Object, Object> map)
        {
            var c = new GameObject(g.name, g.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
                { activeSelf = g.activeSelf, layer = g.layer, tag = g.tag };
            map[g] = c;
            foreach (var x in g.components)
            {
                var n = x is Transform ? c.transform : (Component)Activator.CreateInstance(x.GetType(), true);
                if (!(x is Transform)) c.Attach(n);
                if (x is Behaviour b) ((Behaviour)n).on = b.on;
                map[x] = n;
            }
            c.transform.localPosition = g.transform.localPosition;
            c.transform.localRotation = g.transform.localRotation;
            c.transform.localScale = g.transform.localScale;
            foreach (var ch in g.transform.children) Copy(ch.gameObject, map).transform.Link(c.transform);
            return c;
        }

        static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();

        // Fields Unity would serialize: public or [SerializeField], not [NonSerialized]/readonly, of a serializable type.
        static FieldInfo[] Fields(Type type)
        {
            if (serialized.TryGetValue(type, out var f)) return f;
            var l = new List<FieldInfo>();
            for (var t = type; t != null; t = t.BaseType)
                l.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(i => !i.IsInitOnly && !i.IsDefined(typeof(NonSerializedAttribute)) && (i.IsPublic || i.IsDefined(typeof(SerializeField))) && Serializable(i.FieldType)));
            return serialized[type] = l.ToArray();
        }

        static bool Serializable(Type t) =>
            t.IsArray ? Serializable(t.GetElementType())
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Serializable(t.GetGenericArguments()[0])
            : t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
              || t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

        // Unity's serializer leaves no serialized string, array, list or [Serializable] class null.
        internal static T Defaults<T>(T o)
        {
            foreach (var f in Fields(o.GetType()))
                if (f.GetValue(o) is null && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(o, f.FieldType == typeof(string) ? "" : f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0)
                        : f.FieldType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null ? Activator.CreateInstance(f.FieldType, true) : null);
            return o;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        // References into the copied tree point to the copy; lists, arrays and [Serializable] classes are deep-copied.
        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            if (v is null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Array a)
            {
                var r = (Array)a.Clone();
                for (int i = 0; i < r.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map), i);
                return r;
            }
            if (v is IList l)
            {
                var r = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) r.Add(CopyValue(x, map));
                return r;
            }
            var n = v.GetType().IsValueType ? v : Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, n, map);
            return n;
        }
    }
}
