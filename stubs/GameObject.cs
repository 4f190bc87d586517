// Stand-in for Unity: GameObject, holding components and the active state of a hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public int layer;
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            Attach(transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            all.Add(this);
            foreach (var t in components) if (t != typeof(RectTransform)) AddComponent(t);
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Refresh();
        }

        // Brings the behaviours of this tree to its active state: Awake, OnEnable/OnDisable, coroutines.
        internal void Refresh()
        {
            foreach (var c in components.ToArray()) (c as MonoBehaviour)?.Refresh();
            foreach (var t in transform.children.ToArray()) if (t.gameObject.activeSelf) t.gameObject.Refresh();
        }

        internal IEnumerable<GameObject> Tree() => transform.children.ToArray().SelectMany(t => t.gameObject.Tree()).Prepend(this);

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m) MonoBehaviour.all.Add(m);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            var c = Defaults((Component)Activator.CreateInstance(componentType, true));
            Attach(c);
            (c as MonoBehaviour)?.Refresh();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        /// <summary>
        /// This finds components on inactive objects too; Unity's form without includeInactive
        /// returns only those on active ones.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; !(t is null); t = t.parent)
                foreach (var c in t.gameObject.components) if (c is T r) return r;
            return default;
        }

        // Calls the method of that name on each MonoBehaviour here that has one.
        public void SendMessage(string methodName, object value = null)
        {
            // This also reaches an inactive object and stays silent when nothing has the method.
            // Unity skips inactive objects and, by default, logs an error when no receiver exists.
            foreach (var c in components.ToArray()) (c as MonoBehaviour)?.Call(methodName, value);
        }
    }
}
