// A plain stand-in of Unity's engine: objects, components and the scene's hierarchy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// A clone of a GameObject with its components' field values, at a world position.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            GameObject source = original as GameObject;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.SetActive(source.activeSelf);
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                copy.components.Add(component.CloneTo(copy));
            }
            copy.transform.parent = parent;
            copy.transform.position = position;
            return copy as T;
        }

        /// <summary>
        /// The object and its children leave the scene at the end of the frame, as in Unity.
        /// </summary>
        public static void Destroy(Object obj)
        {
            PlayerLoop.destroyed.Add(((GameObject)obj).transform);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            PlayerLoop.roots.Add(transform);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Active objects only.
        /// </summary>
        public static GameObject Find(string name)
        {
            return PlayerLoop.Active(PlayerLoop.roots).FirstOrDefault(g => g.name == name);
        }
    }

    public class Component : Object
    {
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component CloneTo(GameObject copy)
        {
            Component component = (Component)MemberwiseClone();
            component.gameObject = copy;
            component.started = false;
            return component;
        }
    }

    public class MonoBehaviour : Component
    {
    }

    /// <summary>
    /// Parent, children and position; no rotation or scale.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;

        /// <summary>
        /// Setting it keeps the world position, as in Unity.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                Detach();
                parentTransform = value;
                Siblings().Add(this);
                position = world;
            }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        /// <summary>
        /// A direct child by name, inactive too.
        /// </summary>
        public Transform Find(string name)
        {
            return children.Find(c => c.name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }

        internal void Detach()
        {
            Siblings().Remove(this);
        }

        List<Transform> Siblings()
        {
            return parentTransform == null ? PlayerLoop.roots : parentTransform.children;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : System.Attribute
    {
        public System.Type requiredType;

        public RequireComponent(System.Type requiredComponent)
        {
            requiredType = requiredComponent;
        }
    }
}
