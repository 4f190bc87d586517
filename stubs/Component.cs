// Stand-in for Unity: Component, Behaviour and MonoBehaviour (messages found by name, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool on = true;
        public bool enabled
        {
            get => on;
            set { if (on == value) return; on = value; (this as MonoBehaviour)?.Refresh(); }
        }
        public bool isActiveAndEnabled => on && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), (MethodInfo, int)> messages = new Dictionary<(Type, string), (MethodInfo, int)>();
        internal bool awoken, started, isOn;

        // Awake on first activation; OnEnable/OnDisable as enabled && activeInHierarchy changes.
        internal void Refresh()
        {
            if (destroyed) return;
            if (!awoken && gameObject.activeInHierarchy) { awoken = true; Call("Awake"); }
            bool active = gameObject.activeInHierarchy;
            if (!active) StopAllCoroutines();
            SetOn(active && on && awoken);
        }

        internal void SetOn(bool value)
        {
            if (isOn == value) return;
            isOn = value;
            Call(value ? "OnEnable" : "OnDisable");
        }

        internal void EnsureStart()
        {
            if (!started) { started = true; Call("Start"); }
        }

        // The most-derived declaration of that name, of any access, taking no argument or one.
        internal void Call(string message, object arg = null)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out var m))
            {
                for (var t = key.Item1; m.Item1 == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m.Item1 = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length < 2);
                messages[key] = m = (m.Item1, m.Item1?.GetParameters().Length ?? 0);
            }
            if (m.Item1 == null) return;
            try { m.Item1.Invoke(this, m.Item2 == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        // Runs to the first yield at once; refused, as in Unity, while the object is inactive.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, owner = this };
            Coroutine.running.Add(c);
            c.Next();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            // Unity refuses null here.
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Coroutine.running) if (ReferenceEquals(c.owner, this)) c.done = true;
        }
    }
}
