// Stand-in for the Unity engine (UnityEngine): GameObject (components, activation, scene), no rendering.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Dying;
        internal SceneData m_Scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        // Every object's transform is a RectTransform, so UI code can cast it or ask for one.
        internal GameObject(string name, bool placed)
        {
            m_Name = name ?? "";
            Engine.Attach(this, new RectTransform());
            if (placed)
            {
                m_Scene = Engine.Target;
                Engine.roots.Add(this);
            }
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is kept as the layer here; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is kept as the tag here, unlike Unity, which throws when the tag is not
        /// defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) { return this.tag == tag; }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_Dying || !m_ActiveSelf) return false;
                Transform parent = transform.m_Parent;
                if (!ReferenceEquals(parent, null)) return parent.gameObject.activeInHierarchy;
                return m_Scene != null && !m_Scene.building && m_Scene != Engine.templates;
            }
        }

        internal SceneData SceneData
        {
            get { return transform.root.gameObject.m_Scene; }
        }

        public Scene scene { get { return Engine.ToScene(SceneData); } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf != value && !m_Destroyed)
            {
                m_ActiveSelf = value;
                Engine.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return transform;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (required != null && !required.IsAbstract && ReferenceEquals(GetComponent(required), null))
                    {
                        AddComponent(required);
                    }
                }
            }
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(componentType, true);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
            Engine.Attach(this, c);
            Engine.Sync(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            }
            return null;
        }

        public T[] GetComponents<T>() { return Collect<T>(false, false, false).ToArray(); }
        public Component[] GetComponents(Type type) { return Collect<Component>(false, false, false, type).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(Collect<T>(false, false, false)); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return First(Collect<T>(true, false, includeInactive)); }
        public Component GetComponentInChildren(Type type) { return First(Collect<Component>(true, false, false, type)); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return First(Collect<Component>(true, false, includeInactive, type)); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(true, false, includeInactive).ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(Collect<T>(true, false, includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Collect<Component>(true, false, includeInactive, type).ToArray(); }
        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return First(Collect<T>(false, true, includeInactive)); }
        public Component GetComponentInParent(Type type) { return First(Collect<Component>(false, true, false, type)); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return Collect<T>(false, true, includeInactive).ToArray(); }

        static T First<T>(List<T> list) { return list.Count > 0 ? list[0] : default(T); }

        internal List<T> Collect<T>(bool children, bool parents, bool includeInactive, Type type = null)
        {
            var result = new List<T>();
            CollectInto(result, type ?? typeof(T), children, parents, includeInactive);
            return result;
        }

        void CollectInto<T>(List<T> result, Type type, bool children, bool parents, bool includeInactive)
        {
            if (includeInactive || (!children && !parents) || activeInHierarchy)
            {
                foreach (Component c in m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        result.Add((T)(object)c);
                    }
                }
            }
            if (children)
            {
                foreach (Transform child in transform.m_Children)
                {
                    child.gameObject.CollectInto(result, type, true, false, includeInactive);
                }
            }
            if (parents && !ReferenceEquals(transform.m_Parent, null))
            {
                transform.m_Parent.gameObject.CollectInto(result, type, false, true, includeInactive);
            }
        }
    }
}
