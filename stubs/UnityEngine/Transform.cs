// Stand-in for the Unity engine: Transform (hierarchy, local and world position, scale) and
// RectTransform (anchors, size and pivot are only stored; the anchored position is the local one).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized]
        internal Transform m_Parent;
        [NonSerialized]
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// This parent has no setter, whereas Unity's Transform.parent can be assigned.
        /// </summary>
        public Transform parent => m_Parent;

        public int childCount => children.Count;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        internal Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);

        public Vector3 position
        {
            // World position is composed only from the parents' positions and scales, because this
            // Transform has no rotation, unlike Unity's.
            get { return m_Parent == null ? localPosition : m_Parent.position + Vector3.Scale(localPosition, m_Parent.lossyScale); }
            set { localPosition = m_Parent == null ? value : Divide(value - m_Parent.position, m_Parent.lossyScale); }
        }

        public Transform GetChild(int index) => children[index];

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t == null ? null : t.children.Find(c => c.name == part);
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent))
            {
                return;
            }
            for (Transform t = p; t != null; t = t.m_Parent)
            {
                if (t == this)
                {
                    Debug.LogError("SetParent: " + name + " cannot become a child of itself or of its descendant.");
                    return;
                }
            }
            Vector3 world = position;
            Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            if (m_Parent != null)
            {
                m_Parent.children.Remove(this);
            }
            StandIn.roots.Remove(gameObject);
            m_Parent = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else if (gameObject.live && !gone)
            {
                StandIn.roots.Add(gameObject);
            }
            if (worldPositionStays)
            {
                position = world;
                localScale = p == null ? scale : Divide(scale, p.lossyScale);
            }
            StandIn.ActiveChanged(gameObject, was);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    }
}
