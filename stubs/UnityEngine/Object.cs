// Stand-in for the Unity engine: Object with Unity's null semantics, Destroy, Instantiate (a deep
// copy of the GameObject tree) and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized]
        internal bool gone;

        public virtual string name { get; set; }

        public static bool operator ==(Object x, Object y)
        {
            if ((object)x == null || (object)y == null)
            {
                return ((object)x == null || x.gone) && ((object)y == null || y.gone);
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => (object)exists != null && !exists.gone;

        public override bool Equals(object other) => (other == null || other is Object) && this == (Object)other;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if ((object)obj != null)
            {
                StandIn.QueueDestroy(obj, t);
            }
        }

        /// <summary>
        /// This stub keeps the root of the target's hierarchy, so any target other than a Component
        /// or a GameObject fails the cast and throws, whereas Unity's DontDestroyOnLoad accepts any
        /// Object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            Transform t = target is Component ? ((Component)target).transform : ((GameObject)target).transform;
            while (t.m_Parent != null)
            {
                t = t.m_Parent;
            }
            StandIn.kept.Add(t.gameObject);
        }

        public static Object Instantiate(Object original) => Instantiate(original, null);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

        public static Object Instantiate(Object original, Transform parent)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
            if ((object)source == null)
            {
                // An object outside any GameObject gets a shallow memberwise copy, so its
                // reference fields still point at the original's objects; Unity instead makes a
                // serialized copy of such objects.
                return (Object)original.MemberwiseClone();
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyObjects(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            if ((object)parent != null)
            {
                copy.transform.m_Parent = parent;
                parent.children.Add(copy.transform);
            }
            else
            {
                StandIn.roots.Add(copy);
            }
            if (copy.activeInHierarchy)
            {
                StandIn.Activate(copy);
            }
            return map[original];
        }

        private static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map)
        {
            // Every copied GameObject keeps its source's name, whereas Unity appends "(Clone)" to
            // the name of the instantiated root.
            GameObject copy = new GameObject(source.name, true, source.transform.GetType());
            copy.m_ActiveSelf = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.m_GameObject = copy;
                    copy.components.Add(n);
                    map[c] = n;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                Transform childCopy = CopyObjects(child.gameObject, map).transform;
                childCopy.m_Parent = copy.transform;
                copy.transform.children.Add(childCopy);
            }
            return copy;
        }

        // Copies what Unity would serialize: values, strings, engine objects (remapped into the
        // copy) and arrays and lists of them. Events start empty; other objects keep the values the
        // new instance's constructor gave them.
        private static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = source.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    // Private fields are copied whether or not they carry SerializeField, unlike
                    // Unity, which copies only public fields and fields marked SerializeField.
                    object value = f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) ? null : f.GetValue(source);
                    Type type = value == null ? null : value.GetType();
                    if (value is UnityEventBase)
                    {
                        f.SetValue(target, Activator.CreateInstance(type, true));
                    }
                    else if (value is string || value is Object || (type != null && type.IsValueType))
                    {
                        f.SetValue(target, Remap(value, map));
                    }
                    else if (value is Array || (type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                    {
                        IList list = value is Array ? (IList)((Array)value).Clone() : (IList)Activator.CreateInstance(type, value);
                        for (int i = 0; i < list.Count; i++)
                        {
                            list[i] = Remap(list[i], map);
                        }
                        f.SetValue(target, list);
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            return value is Object && map.TryGetValue((Object)value, out mapped) ? mapped : value;
        }
    }
}
