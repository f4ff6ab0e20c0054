// Stand-in for the Unity engine (UnityEngine.Object): names, Unity's "destroyed equals null" test,
// Instantiate (cloning a GameObject hierarchy) and Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { DontSave = 52 }

    public class Object
    {
        static int _nextId;
        readonly int _id = ++_nextId;
        string _name;
        internal bool _destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return _id; }
        public override int GetHashCode() { return _id; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && _destroyed); }
        /// <summary>
        /// Unity's ToString puts the full type name in the brackets, as in "Cube
        /// (UnityEngine.GameObject)", while this stub uses the short type name, giving "Cube
        /// (GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineHost.ScheduleDestroy(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineHost.DestroyNow(obj); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = (T)Clone(original, null);
            GameObject go = copy is GameObject g ? g : (copy as Component)?.gameObject;
            if (go != null) { go.transform.position = position; go.transform.rotation = rotation; }
            return copy;
        }

        static Object Clone(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                // assets (materials, scriptable objects ...): a field-by-field copy
                Object copy = (Object)CreateLike(original);
                CopySerializedFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneHierarchy(go, map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component src && !(src is Transform)) CopySerializedFields(src, pair.Value, map);
            }
            clone.name = go.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, false);
            EngineHost.Activate(clone);
            return (Object)map[original];
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.name, true);
            dst._activeSelf = src._activeSelf;
            dst.layer = src.layer;
            map[src] = dst;
            if (src.transform is RectTransform rect) dst.AddComponent<RectTransform>().sizeDelta = rect.sizeDelta;
            map[src.transform] = dst.transform;
            dst.transform.CopyLocalFrom(src.transform);
            foreach (Component c in src._components)
            {
                if (c is Transform) continue;
                Component copy = (Component)CreateLike(c);
                copy.name = src.name;
                dst.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform._children)
            {
                GameObject childCopy = CloneHierarchy(child.gameObject, map);
                childCopy.transform.SetParent(dst.transform, false);
            }
            return dst;
        }

        static object CreateLike(object original)
        {
            return Activator.CreateInstance(original.GetType(), true);
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) return false;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType);
        }

        // the field types Unity serialises: values, strings, engine objects, [Serializable] classes,
        // and arrays or lists of these
        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            return t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        static void CopySerializedFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                // the engine's and libraries' own components keep all their state (sizes, sprites,
                // colours, enabled), as Unity serialises it natively
                bool native = t.Assembly == typeof(Object).Assembly && t != typeof(Component) && t != typeof(MonoBehaviour);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f) || (native && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        // Serialised values: engine objects inside the cloned hierarchy point at their copies,
        // lists, arrays and [Serializable] classes are copied, everything else is shared.
        static object CopyValue(object value, Dictionary<object, object> map)
        {
            // A null list, array or [Serializable] class field stays null in the clone here,
            // whereas Unity's serialiser gives such fields an empty or default instance when it
            // copies them.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType) return value;
            if (value is Array arr)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (Serializable(t))
            {
                object copy = CreateLike(value);
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (IsSerialized(f)) f.SetValue(copy, CopyValue(f.GetValue(value), map));
                return copy;
            }
            return value;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in EngineHost.AllObjectsOfType(typeof(T))) return (T)o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in EngineHost.AllObjectsOfType(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }
}
