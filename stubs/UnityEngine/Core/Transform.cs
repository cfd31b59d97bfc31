// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform hierarchy with simple position math, no rendering.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (!ReferenceEquals(t.m_Parent, null))
                {
                    t = t.m_Parent;
                }
                return t;
            }
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return ReferenceEquals(m_Parent, null) ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 position
        {
            get { return ReferenceEquals(m_Parent, null) ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = ReferenceEquals(m_Parent, null) ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(m_Parent, null) ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = ReferenceEquals(m_Parent, null) ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        /// <summary>
        /// The setter keeps only the heading in the horizontal plane: value.y is ignored and pitch
        /// and roll become zero, so setting (1, 5, 0) faces along +x with no tilt, whereas Unity
        /// uses Quaternion.LookRotation, which also tilts toward the y component.
        /// </summary>
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.Euler(0f, Mathf.Atan2(value.x, value.z) * Mathf.Rad2Deg, 0f); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f);
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent) || m_Destroyed) return;
            if (!ReferenceEquals(p, null) && p.IsChildOf(this))
            {
                Debug.LogError("Cannot make a transform a child of itself or of one of its children.");
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            SceneData scene = gameObject.SceneData;
            if (ReferenceEquals(m_Parent, null))
            {
                Engine.roots.Remove(gameObject);
            }
            else
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = p;
            if (ReferenceEquals(p, null))
            {
                gameObject.m_Scene = scene;
                Engine.roots.Add(gameObject);
            }
            else
            {
                p.m_Children.Add(this);
            }
            // Only world position and rotation are restored and localScale is left as it was,
            // whereas Unity also adjusts the local scale so the world scale stays.
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            Engine.Refresh(gameObject);
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; !ReferenceEquals(t, null); t = t.m_Parent)
            {
                if (ReferenceEquals(t, parent)) return true;
            }
            return false;
        }

        // Finds a child by name, or a descendant by path "Child/GrandChild"; inactive ones too.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.m_Children)
                {
                    if (child.gameObject.m_Name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (ReferenceEquals(next, null)) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }

        List<Transform> Siblings { get { return ReferenceEquals(m_Parent, null) ? null : m_Parent.m_Children; } }
        /// <summary>
        /// A root's index is its place in Engine.roots, which holds the roots of every scene
        /// (GetRootGameObjects filters it by scene), whereas Unity counts only within the root's
        /// own scene.
        /// </summary>
        public int GetSiblingIndex() { return Siblings?.IndexOf(this) ?? Engine.roots.IndexOf(gameObject); }

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings;
            // A root transform is left where it is, whereas Unity reorders it among its scene's
            // root objects.
            if (siblings == null) return;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        internal virtual void CopyLocal(Transform from)
        {
            m_LocalPosition = from.m_LocalPosition;
            m_LocalRotation = from.m_LocalRotation;
            m_LocalScale = from.m_LocalScale;
        }
    }

    // anchoredPosition is the local x/y; the size follows the parent's rect where anchors stretch.
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }

        internal Vector2 Size
        {
            get
            {
                Vector2 parentSize = m_Parent is RectTransform p ? p.Size : new Vector2(Screen.width, Screen.height);
                return new Vector2(parentSize.x * (anchorMax.x - anchorMin.x) + sizeDelta.x, parentSize.y * (anchorMax.y - anchorMin.y) + sizeDelta.y);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        internal override void CopyLocal(Transform from)
        {
            base.CopyLocal(from);
            var r = (RectTransform)from;
            anchorMin = r.anchorMin;
            anchorMax = r.anchorMax;
            pivot = r.pivot;
            sizeDelta = r.sizeDelta;
        }
    }
}
