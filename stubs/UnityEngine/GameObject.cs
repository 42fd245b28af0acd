// Stand-in for the Unity engine: GameObject, its components and its active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized]
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool live;
        internal bool m_ActiveSelf = true;

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
            : this(name, true, Array.Exists(components, t => t == typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform))
        {
            StandIn.roots.Add(this);
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool live, Type transformType)
        {
            this.name = name;
            this.live = live;
            transform = (Transform)Activator.CreateInstance(transformType, true);
            transform.m_GameObject = this;
            components.Add(transform);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject => this;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy => m_ActiveSelf && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            StandIn.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType.IsInstanceOfType(transform))
            {
                return transform;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.type) == null)
                {
                    AddComponent(require.type);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            components.Add(c);
            if (c is MonoBehaviour && live && activeInHierarchy)
            {
                StandIn.Wake((MonoBehaviour)c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            Component found = components.Find(c => c is T);
            return found is T ? (T)(object)found : default(T);
        }

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T[] GetComponents<T>() => components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

        /// <summary>
        /// Only whole names are compared, so a path such as "Canvas/Panel" finds nothing here,
        /// whereas Unity's GameObject.Find also accepts a slash-separated hierarchy path.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject root in StandIn.roots.ToArray())
            {
                GameObject found = null;
                if (root.activeSelf)
                {
                    StandIn.Walk(root, true, go => found = found ?? (go.name == name ? go : null));
                }
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
