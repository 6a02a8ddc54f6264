// A stand-in for the Unity engine: its objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static readonly MethodInfo shallowCopy =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public string name { get; set; }

        /// <summary>
        /// Clones original with its children and components into the scene; every reference that
        /// points inside original points at the clone's own part.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clones = new Dictionary<object, object>();
            foreach (GameObject part in original.Tree())
            {
                clones[part] = shallowCopy.Invoke(part, null);
                foreach (Component component in part.components)
                {
                    clones[component] = shallowCopy.Invoke(component, null);
                }
            }
            foreach (object clone in clones.Values)
            {
                Repoint(clone, clones);
            }
            var copy = (GameObject)clones[original];
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Add(copy);
            return copy;
        }

        public static void Destroy(GameObject obj)
        {
            Engine.Remove(obj);
        }

        /// <summary>
        /// The components of type T on the scene's objects active in the hierarchy.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return Engine.Active().SelectMany(o => o.components.OfType<T>()).ToArray();
        }

        private static void Repoint(object target, Dictionary<object, object> clones)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.FieldType.IsValueType)
                    {
                        field.SetValue(target, Copy(field.GetValue(target), clones));
                    }
                }
            }
        }

        /// <summary>
        /// The clone's part for a part of the original; a repointed copy of a list, an array or a
        /// [Serializable] class; any other value as it is.
        /// </summary>
        private static object Copy(object value, Dictionary<object, object> clones)
        {
            if (value == null || value is string)
            {
                return value;
            }
            if (value is Object)
            {
                return clones.TryGetValue(value, out object clone) ? clone : value;
            }
            if (value is IList list)
            {
                IList copy = value is Array array ? (IList)array.Clone() : (IList)Activator.CreateInstance(value.GetType(), list);
                for (int i = 0; i < copy.Count; i++)
                {
                    copy[i] = Copy(copy[i], clones);
                }
                return copy;
            }
            if (value.GetType().IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = shallowCopy.Invoke(value, null);
                Repoint(copy, clones);
                return copy;
            }
            return value;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        /// <summary>
        /// This object's components of type T, then its children's, depth-first in child order.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return gameObject.Tree().SelectMany(o => o.components.OfType<T>()).ToArray();
        }
    }

    public class MonoBehaviour : Component { }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        private bool active = true;

        public string tag = "Untagged";

        /// <summary>
        /// Made while a scene is built, it belongs to that scene; else it is a prefab.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Created(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject => this;

        public bool activeSelf => active;

        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// An active object of the loaded scene with the tag, or null.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.Active().FirstOrDefault(o => o.tag == tag);
        }

        internal IEnumerable<GameObject> Tree()
        {
            return transform.children.SelectMany(child => child.gameObject.Tree()).Prepend(this);
        }
    }

    /// <summary>
    /// Position and rotation in world space, kept relative to the parent so children move with it.
    /// </summary>
    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        private Vector3 localPosition;
        private Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.rotation * localPosition + parentTransform.position; }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Transform Find(string name) => children.Find(child => child.gameObject.name == name);

        public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position);
        }
    }
}
