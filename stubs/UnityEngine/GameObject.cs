// Stand-in for the Unity engine (UnityEngine.GameObject): a named node holding components, active
// or not, in the scene kept by EngineHost.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool cloning)
        {
            this.name = name;
            _transform = new Transform();
            Attach(_transform);
            EngineHost.Register(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed) return false;
                for (Transform t = _transform; t != null; t = t.parent) if (!t.gameObject._activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive && !activeInHierarchy) EngineHost.Deactivate(this);
            else if (!wasActive && activeInHierarchy) EngineHost.Activate(this);
        }

        internal void Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(_transform is RectTransform))
            {
                // UI objects swap their Transform for a RectTransform, keeping place and children
                var rect = new RectTransform();
                Attach(rect);
                rect.CopyLocalFrom(_transform);
                Transform oldParent = _transform.parent;
                foreach (Transform child in _transform._children.ToArray()) child.SetParent(rect, false);
                _transform.SetParent(null, false);
                _components.Remove(_transform);
                _transform = rect;
                rect.SetParent(oldParent, false);
                return rect;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.name = name;
            Attach(c);
            if (activeInHierarchy) EngineHost.Awaken(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in _components) if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in _components) if (!c._destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go._transform._children.ToArray()) Collect(child.gameObject, includeInactive, list);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.AllGameObjects()) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
