// Stand-in of the Unity engine: objects, the transform hierarchy and scripts, with only what src/ and the
// example's scene builders use. Messages, invokes and coroutines are run by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;

        internal bool Destroyed => destroyed || (this is Component c && c.gameObject.destroyed);

        // As in the engine, a destroyed object, or a component of one, compares equal to null.
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, b) || (a is null && b.Destroyed) || (b is null && a.Destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = Copy(original, null, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            clone.name = original.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.WakeTree(clone);
            return clone;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var clone = new GameObject(original.name, false) { tag = original.tag, active = original.active };
            map[original] = clone;
            foreach (Component c in original.components)
            {
                map[c] = clone.Add((Component)Activator.CreateInstance(c.GetType()));
            }
            clone.transform.Attach(parent);
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, clone.transform, map);
            }
            return clone;
        }

        // Every field is copied; references into the original point into the clone.
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    object value = f.GetValue(from);
                    f.SetValue(to, value != null && map.TryGetValue(value, out object mapped) ? mapped : value);
                }
            }
        }

        public static void Destroy(GameObject obj)
        {
            foreach (Transform t in obj.transform.Tree(true)) t.gameObject.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.Root.gameObject.kept = true;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object =>
            Engine.objects.Where(o => o.InScene && (includeInactive || o.activeInHierarchy))
                .SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        [NonSerialized] internal bool active = true, kept;
        /// <summary>A prefab is kept out of the scene: only Instantiate uses it.</summary>
        [NonSerialized] public bool prefab;
        [NonSerialized] internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject(string name = "New Game Object") : this(name, true) { }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            if (withTransform) AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        internal bool InScene => !transform.Root.gameObject.prefab;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            if (!value && was && InScene) Engine.Sleep(transform.Tree(false).ToArray());
            active = value;
            if (value && !was && activeInHierarchy && InScene) Engine.WakeTree(this);
        }

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        internal Component Add(Component c)
        {
            c.gameObject = this;
            if (c is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            transform.Tree(false).SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) Engine.Send(b, methodName, value);
        }

        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(o => o.name == name && o.InScene && o.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(o => o.tag == tag && o.InScene && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public string name => gameObject.name;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentsInChildren<T>().FirstOrDefault();
    }

    public class Transform : Component
    {
        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get { return parentTransform is null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform is null ? value : value - parentTransform.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        internal Transform Root => parentTransform is null ? this : parentTransform.Root;

        /// <summary>Keeps the world position.</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            Attach(newParent);
            position = world;
        }

        internal void Attach(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];

        public void DetachChildren()
        {
            foreach (Transform child in children.ToArray()) child.parent = null;
        }

        /// <summary>This transform and those below it, depth first; inactive ones only when asked.</summary>
        internal IEnumerable<Transform> Tree(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeSelf) yield break;
            yield return this;
            foreach (Transform child in children.ToArray())
            {
                foreach (Transform t in child.Tree(includeInactive)) yield return t;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = value; }
        }
    }

    public class MonoBehaviour : Component
    {
        bool isEnabled = true;
        [NonSerialized] internal bool awoken, started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && gameObject.InScene && gameObject.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Routine(this, methodName, null, Engine.time + time));

        public void StartCoroutine(string methodName, object value = null)
        {
            Engine.Step(new Engine.Routine(this, methodName, (IEnumerator)Engine.Send(this, methodName, value), 0));
        }

        public void StopCoroutine(string methodName) => Engine.routines.RemoveAll(r => r.script == this && r.name == methodName);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }
}
