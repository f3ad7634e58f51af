// A plain stand-in for the Unity engine: objects, game objects, components and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>Deferred to the end of the frame, as in Unity.</summary>
        public static void Destroy(Object o)
        {
            if (o) Host.destroyQueue.Add(o);
        }

        public static Object Instantiate(Object original)
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>();
            GameObject clone = source.Clone(null, map);
            clone.name = source.name + "(Clone)";
            clone.RemapReferences(map);
            if (clone.activeInHierarchy) clone.AwakeAll();
            return original is Component ? (Object)map[original] : clone;
        }
    }

    public enum PrimitiveType { Sphere }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Host.objects.Add(this);
            foreach (Type t in types) AddComponent(t);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString(), typeof(MeshFilter), typeof(MeshRenderer));
            go.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            return go;
        }

        internal bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy) AwakeAll();
        }

        internal void AwakeAll()
        {
            foreach (var mb in components.OfType<MonoBehaviour>().ToList()) mb.AwakeOnce();
            foreach (var child in transform.children.ToList())
                if (child.gameObject.activeSelf) child.gameObject.AwakeAll();
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            c.name = name;
            components.Add(c);
        }

        public Component AddComponent(Type type) { return AddComponent(type, true); }

        internal Component AddComponent(Type type, bool awake)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (awake && c is MonoBehaviour mb && activeInHierarchy) mb.AwakeOnce();
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

        public bool CompareTag(string t) { return tag == t; }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        internal GameObject Clone(Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            map[this] = go;
            map[transform] = go.transform;
            go.transform.SetParentRaw(parent);
            go.transform.localPosition = transform.localPosition;
            go.transform.localRotation = transform.localRotation;
            go.transform.localScale = transform.localScale;
            foreach (Component c in components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = c.CloneComponent();
                map[c] = copy;
                go.Attach(copy);
            }
            foreach (Transform child in transform.children.ToList())
                child.gameObject.Clone(go.transform, map);
            return go;
        }

        /// <summary>References to objects inside the cloned hierarchy point at their clones.</summary>
        internal void RemapReferences(Dictionary<object, object> map)
        {
            foreach (Component c in components)
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(c);
                        if (v != null && map.TryGetValue(v, out object mapped))
                            f.SetValue(c, mapped);
                    }
            foreach (Transform child in transform.children) child.gameObject.RemapReferences(map);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
        public AudioSource audio { get { return gameObject.audio; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public bool CompareTag(string t) { return gameObject.CompareTag(t); }
        internal virtual Component CloneComponent() { return (Component)MemberwiseClone(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Scripts: the host calls their messages by reflection, as Unity does.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        internal bool Live { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }

        internal void AwakeOnce()
        {
            if (awoken) return;
            awoken = true;
            Host.Send(this, "Awake");
        }

        internal void StartOnce()
        {
            started = true;
            object result = Host.Send(this, "Start");
            if (result is IEnumerator routine) StartCoroutine(routine);
        }

        internal Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine };
            coroutines.Add(c);
            c.Step(this);
            return c;
        }

        internal override Component CloneComponent()
        {
            var c = (MonoBehaviour)base.CloneComponent();
            c.awoken = c.started = false;
            c.coroutines = new List<Coroutine>();
            return c;
        }
    }

    internal class Coroutine
    {
        internal IEnumerator routine;
        internal float waitUntil;
        internal bool done;

        internal void Step(MonoBehaviour owner)
        {
            if (done || Time.time < waitUntil) return;
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e)
            {
                done = true;
                Host.Report(owner, "coroutine", e);
                return;
            }
            if (routine.Current is WaitForSeconds w) waitUntil = Time.time + w.seconds;
        }
    }
}
