// Stand-in for the Unity engine's object model (UnityEngine): Object with its fake null, GameObject,
// Component, Behaviour, MonoBehaviour, Transform, RectTransform, ScriptableObject, Instantiate that
// deep-copies a tree and points references inside the copy at the copy, and Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class MissingReferenceException : SystemException
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        /// Destroys a GameObject at the end of the frame.
        public static void Destroy(Object o)
        {
            // Destroying a component or any other object does nothing in this stub, unlike Unity,
            // which removes the component from its GameObject.
            if (o is GameObject go) Engine.Destroy(go);
        }

        /// <summary>
        /// Empty here, unlike Unity, which moves the object into a scene that survives scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.All(true).SelectMany(g => g.comps).OfType<T>().FirstOrDefault();

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            // An original that is neither a GameObject nor a Component fails this cast, unlike
            // Unity, which also clones objects such as ScriptableObjects.
            var src = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = Clone(src, map);
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)).ToList()) Remap(c, map);
            copy.name = src.name + "(Clone)";
            SetInScene(copy);
            Engine.roots.Add(copy);
            if (parent) copy.transform.SetParent(parent, worldPositionStays);
            Engine.Wake(copy);
            return (T)map[original];
        }

        static GameObject Clone(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false) { layer = src.layer };
            go.active = src.active;
            go.transform.CopyFrom(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.comps.Where(c => !(c is Transform)))
            {
                // Fields are copied shallowly, so any collection a component holds stays shared
                // between original and copy, unless Remap replaces it as a list of engine objects,
                // while Unity copies serialized data.
                var cc = (Component)c.MemberwiseClone();
                cc.gameObject = go;
                go.comps.Add(cc);
                map[c] = cc;
            }
            foreach (var child in src.transform.children) Clone(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static void SetInScene(GameObject go)
        {
            go.inScene = true;
            foreach (var t in go.transform.children) SetInScene(t.gameObject);
        }

        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(c.GetType()))
            {
                var v = f.GetValue(c);
                if (v is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                else if (v is UnityEvent e) f.SetValue(c, e.CloneFor(map));
                else if (v is IList list && f.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
                {
                    var copy = (IList)Activator.CreateInstance(f.FieldType);
                    foreach (Object item in list) copy.Add(item != null && map.TryGetValue(item, out var m) ? m : item);
                    f.SetValue(c, copy);
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true, inScene;
        public int layer;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { Engine.roots.Add(this); }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            // Every GameObject gets a RectTransform here, unlike Unity, where only UI objects have
            // one and others a plain Transform.
            transform = new RectTransform { gameObject = this };
            comps.Add(transform);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null ? inScene : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (!value && activeInHierarchy) Engine.Disable(this);
            active = value;
            // Activation sends Awake to components not yet awoken but never OnEnable, unlike
            // Unity.
            if (value) Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            comps.Add(c);
            if (activeInHierarchy) Engine.Wake(this);
            return c;
        }

        public T GetComponent<T>() => Alive().comps.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => Alive().comps.FirstOrDefault(type.IsInstanceOfType);

        /// A destroyed object refuses its components, as the engine does.
        GameObject Alive() => destroyed ? throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.") : this;

        /// <summary>
        /// Unlike GetComponent, this does not throw on a destroyed object, while Unity throws for
        /// both.
        /// </summary>
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

        /// Active objects only; a path with '/' matches the end of an object's path.
        public static GameObject Find(string path) =>
            Engine.All(true).FirstOrDefault(g => g.Path == path || g.Path.EndsWith("/" + path));

        public string Path => transform.parent == null ? name : transform.parent.gameObject.Path + "/" + name;

        public void SendMessage(string methodName, object value = null)
        {
            bool found = false;
            foreach (var c in comps.ToList()) found |= Engine.Call(c, methodName, value);
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
        internal new object MemberwiseClone() => base.MemberwiseClone();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so setting it sends no OnEnable or OnDisable, unlike Unity's
        /// property.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(this, routine);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent => _parent;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            // Rotation is ignored both ways, unlike Unity, where a parent's rotation also turns
            // the child's position.
            get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set => localPosition = _parent == null ? value : Vector3.Unscale(value - _parent.position, _parent.lossyScale);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            _parent?.children.Remove(this);
            if (_parent == null) Engine.roots.Remove(gameObject);
            _parent = p;
            if (p != null) p.children.Add(this);
            else if (gameObject.inScene && !gameObject.destroyed) Engine.roots.Add(gameObject);
            if (worldPositionStays) position = world;
            if (p != null && p.gameObject.inScene && !gameObject.inScene) gameObject.inScene = true;
            Engine.Wake(gameObject);
        }

        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(Math.Min(index, _parent.children.Count), this);
        }

        /// Finds a child by name or by a path of names, inactive children too.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        internal virtual void CopyFrom(Transform o)
        {
            localPosition = o.localPosition;
            localScale = o.localScale;
            localRotation = o.localRotation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);

        internal override void CopyFrom(Transform o)
        {
            base.CopyFrom(o);
            if (o is RectTransform r) { sizeDelta = r.sizeDelta; anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
