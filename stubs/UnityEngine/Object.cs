// Stand-in for Unity's object model (UnityEngine is not available here): objects, game objects,
// components and transforms, with only what the scripts and the scene call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Game objects register with the player on creation and hold their transform as their first
    /// component; transforms derive world position, rotation and scale from their parent chain;
    /// Instantiate deep-copies a hierarchy outside the asset set, and Destroy marks an object, its
    /// components and its children.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }
        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

        // clones the object's game object with its children and components, at the root of the scene
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            // Components are copied member by member, so a field that referred to an object inside
            // the copied hierarchy still points at the original; Unity remaps such references to
            // the clone.
            var copy = source.Clone();
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)(original is GameObject ? copy : (Object)copy.GetComponent(original.GetType()));
        }

        public static void Destroy(Object obj)
        {
            // Takes effect at once; Unity destroys at the end of the current frame.
            obj.destroyed = true;
            if (obj is not GameObject gameObject) return;
            gameObject.components.ForEach(c => c.destroyed = true);
            foreach (Transform child in gameObject.transform) Destroy(child.gameObject);
            gameObject.transform.parent?.children.Remove(gameObject.transform);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        internal virtual Component Copy() => (Component)MemberwiseClone();
        // the box of a Renderer or Collider: the transform's position and scale
        internal Bounds box
        {
            get { var s = transform.lossyScale; return new Bounds(transform.position, new Vector3(MathF.Abs(s.x), MathF.Abs(s.y), MathF.Abs(s.z))); }
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public void StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);
        internal override Component Copy() { var copy = (MonoBehaviour)base.Copy(); copy.started = false; return copy; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        /// <summary>
        /// Only this object's own flag counts; in Unity an inactive parent also hides its children.
        /// </summary>
        public bool active = true;
        public int layer;

        GameObject() { Player.objects.Add(this); }
        public GameObject(string name) : this() { this.name = name; Attach(new Transform()); }

        public Transform transform => (Transform)components[0];

        // a new script's serialized arrays and strings start empty, as Unity leaves them
        public T AddComponent<T>() where T : Component, new()
        {
            var component = Attach(new T());
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (field.GetValue(component) == null)
                    if (field.FieldType == typeof(string)) field.SetValue(component, "");
                    else if (field.FieldType.IsArray) field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
            return component;
        }

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);

        T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal GameObject Clone()
        {
            var copy = new GameObject { name = name, active = active, layer = layer };
            components.ForEach(c => copy.Attach(c.Copy()));
            foreach (Transform child in transform) child.gameObject.Clone().transform.Adopt(copy.transform);
            return copy;
        }
    }

    public sealed class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        // a new parent keeps the world position, rotation and scale
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var (p, r, s) = (position, rotation, lossyScale);
                parentTransform?.children.Remove(this);
                Adopt(value);
                position = p;
                rotation = r;
                localScale = value ? Divide(s, value.lossyScale) : s;
            }
        }

        internal override Component Copy()
        {
            var copy = (Transform)base.Copy();
            copy.parentTransform = null;
            copy.children = new List<Transform>();
            return copy;
        }

        internal void Adopt(Transform newParent) { parentTransform = newParent; newParent?.children.Add(this); }

        internal Vector3 lossyScale => parentTransform ? Vector3.Scale(parentTransform.lossyScale, localScale) : localScale;

        public Vector3 position
        {
            get => parentTransform ? parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition) : localPosition;
            set => localPosition = parentTransform ? Divide(Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), parentTransform.lossyScale) : value;
        }

        public Quaternion rotation
        {
            get => parentTransform ? parentTransform.rotation * localRotation : localRotation;
            set => localRotation = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * value : value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public void LookAt(Vector3 target) => rotation = Quaternion.LookRotation(target - position, Vector3.up);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }
}
