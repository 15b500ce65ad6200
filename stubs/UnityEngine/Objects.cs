// Stand-in for Unity's object model: Object (with Unity's "destroyed equals null"), GameObject,
// Component, Transform with a parent hierarchy, Behaviour and MonoBehaviour, and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        /// <summary>The components of type T on active objects of the scene.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are searched, so FindObjectsOfType<GameObject>() gives an empty
            // array here, unlike Unity, which returns the active GameObjects.
            return Engine.ActiveComponents().OfType<T>().ToArray();
        }

        /// <summary>
        /// A Material is copied; a GameObject (or a component's object) is cloned with its whole
        /// hierarchy.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is Material material)
                return (T)(Object)new Material(material);
            if (original is GameObject go)
                return (T)(Object)Cloner.Clone(go);
            if (original is Component component)
            {
                GameObject clone = Cloner.Clone(component.gameObject);
                return (T)(Object)clone.GetComponent(component.GetType());
            }
            // Any other type, such as a ScriptableObject, throws here, unlike Unity, which can
            // clone any Object.
            throw new NotSupportedException("Instantiate of " + original.GetType().Name);
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfField = true;
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.Register(this);
        }

        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            this.transform = transform;
            Attach(transform);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfField)
                    return false;
                Transform parent = transform.parent;
                return ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value)
                return;
            activeSelfField = value;
            // Activation only wakes behaviours not yet awoken, and deactivation only stops
            // coroutines; OnEnable and OnDisable are never sent, unlike Unity.
            if (value)
                Engine.Activated(this);
            else
                Engine.Deactivated(this);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Engine.Added(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] private GameObject owner;

        public GameObject gameObject { get { return owner; } internal set { owner = value; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        [NonSerialized] private Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        /// <summary>Setting the parent keeps the world pose.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 pos = position;
                Quaternion rot = rotation;
                bool wasActive = gameObject.activeInHierarchy;
                if (!ReferenceEquals(parentTransform, null))
                    parentTransform.children.Remove(this);
                parentTransform = value;
                if (!ReferenceEquals(value, null))
                    value.children.Add(this);
                // Only position and rotation are restored; localScale stays as it was, so the
                // world scale changes under a scaled parent, unlike Unity, which also adjusts the
                // scale to keep the world scale.
                position = pos;
                rotation = rot;
                if (!wasActive && gameObject.activeInHierarchy)
                    Engine.Activated(gameObject);
                else if (wasActive && !gameObject.activeInHierarchy)
                    Engine.Deactivated(gameObject);
            }
        }

        internal void SetParentRaw(Transform value)
        {
            parentTransform = value;
            value.children.Add(this);
        }

        internal Vector3 lossyScale
        {
            get { return ReferenceEquals(parentTransform, null) ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get
            {
                if (ReferenceEquals(parentTransform, null))
                    return localPosition;
                return parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition);
            }
            set
            {
                if (ReferenceEquals(parentTransform, null))
                {
                    localPosition = value;
                    return;
                }
                Vector3 local = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                Vector3 s = parentTransform.lossyScale;
                localPosition = new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(parentTransform, null) ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = ReferenceEquals(parentTransform, null) ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero)
                rotation = Quaternion.LookRotation(dir);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            rotation = relativeTo == Space.Self ? rotation * q : q * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool enabledField = true;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        /// <summary>
        /// Toggling enabled sends no OnEnable or OnDisable here, unlike Unity.
        /// </summary>
        public bool enabled { get { return enabledField; } set { enabledField = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }
    }

    /// <summary>
    /// Clones a hierarchy: each component made anew with its public and [SerializeField] fields
    /// copied (all fields of the engine's own components), references into the hierarchy pointing
    /// at the clones. Queues, dictionaries and other fields Unity does not serialize are not copied.
    /// </summary>
    internal static class Cloner
    {
        public static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject root = CloneObject(original, map, pairs);
            Transform rootTransform = root.transform;
            foreach ((Component from, Component to) in pairs)
                CopyFields(from, to, map);
            rootTransform.localPosition = original.transform.position;
            rootTransform.localRotation = original.transform.rotation;
            Engine.RegisterClone(root);
            return root;
        }

        private static GameObject CloneObject(GameObject original, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            // The clone keeps the original name, unlike Unity, which appends "(Clone)" to the name
            // of the instantiated root.
            GameObject clone = new GameObject(original.name, new Transform());
            clone.layer = original.layer;
            clone.activeSelfField = original.activeSelfField;
            map[original] = clone;
            map[original.transform] = clone.transform;
            pairs.Add((original.transform, clone.transform));
            foreach (Component c in original.components)
            {
                if (c is Transform)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childClone = CloneObject(child.gameObject, map, pairs);
                childClone.transform.SetParentRaw(clone.transform);
            }
            return clone;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly)
                        continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                        continue;
                    Type ft = f.FieldType;
                    if (ft.IsGenericType && ft.GetGenericTypeDefinition() != typeof(List<>))
                        continue;
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
            }
        }

        private static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(MapValue(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(MapValue(item, map));
                return copy;
            }
            // Other class objects, [Serializable] ones included, are shared with the original
            // rather than copied, unlike Unity, which makes a deep copy of serializable class
            // fields.
            return value;
        }
    }

}
