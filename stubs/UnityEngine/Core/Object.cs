// Stand-in for the Unity engine (UnityEngine): Object (lifetime, == null once destroyed, Destroy, Instantiate, Find), no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int m_InstanceID = ++nextId;
        internal string m_Name = "";
        internal bool m_Destroyed;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get { return this is Component c && !ReferenceEquals(c.m_GameObject, null) ? c.m_GameObject.m_Name : m_Name; }
            set
            {
                if (this is Component c && !ReferenceEquals(c.m_GameObject, null)) { c.m_GameObject.m_Name = value; }
                else { m_Name = value; }
            }
        }

        public int GetInstanceID() { return m_InstanceID; }
        public override int GetHashCode() { return m_InstanceID; }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && !Alive(this)); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }

        public static implicit operator bool(Object exists) { return Alive(exists); }

        public static bool operator ==(Object x, Object y)
        {
            bool a = Alive(x), b = Alive(y);
            return (a && b) ? ReferenceEquals(x, y) : (!a && !b);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (Alive(obj)) { Engine.QueueDestroy(obj, t); } }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (Alive(obj)) { Engine.DestroyNow(obj, allowDestroyingAssets); } }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (!Alive(go)) return;
            if (!ReferenceEquals(go.transform.m_Parent, null))
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_Scene = Engine.ddol;
            Engine.Refresh(go);
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.Find<T>(typeof(T), false).ToArray(); }
        public static Object[] FindObjectsOfType(Type type) { return Engine.Find<Object>(type, false).ToArray(); }

        public static Object FindObjectOfType(Type type)
        {
            List<Object> found = Engine.Find<Object>(type, false);
            return found.Count > 0 ? found[0] : null;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, Tuple.Create(position, rotation)); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, Tuple.Create(position, rotation)); }
        public static Object Instantiate(Object original) { return Clone(original, null, false, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, Tuple.Create(position, rotation)); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, Tuple.Create(position, rotation)); }

        // Clones the whole hierarchy of a GameObject (or of a component's object): new objects, new components with
        // their serialized fields copied, references inside the hierarchy pointing at the copies. Then Awake/OnEnable.
        static Object Clone(Object original, Transform parent, bool worldStays, Tuple<Vector3, Quaternion> placement)
        {
            if (!Alive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            if (ReferenceEquals(source, null))
            {
                // A non-scene object gets only a shallow MemberwiseClone in this stub, so lists
                // and other reference fields stay shared with the original; Unity's Instantiate
                // copies its serialized data into new values.
                var copy = (Object)original.MemberwiseClone();
                copy.m_InstanceID = ++nextId;
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, from.GetType(), map, 0);
                }
            }
            root.m_Name = source.m_Name + "(Clone)";
            Transform t = root.transform;
            if (ReferenceEquals(parent, null))
            {
                root.m_Scene = Engine.Target;
                Engine.roots.Add(root);
            }
            else
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            if (placement != null)
            {
                t.position = placement.Item1;
                t.rotation = placement.Item2;
            }
            else if (worldStays && !ReferenceEquals(parent, null))
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            Engine.Refresh(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.m_Name, false);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.CopyLocal(source.transform);
            foreach (Component c in source.m_Components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).m_Enabled = b.m_Enabled;
                }
                Engine.Attach(go, copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(childCopy.transform);
            }
            return go;
        }

        // Game types: serialized fields (lists and serializable classes copied deeply, Unity refs remapped).
        // Engine stand-in types: every plain field (values, strings, Unity refs); their events and lists stay fresh.
        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool engine = Engine.IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (engine)
                    {
                        if (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft))
                        {
                            f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                        }
                    }
                    else if (Engine.IsSerialized(f) && Engine.IsSerializableType(ft))
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                    }
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (depth > 7) return null;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            if (Engine.IsEngineType(value.GetType())) return Engine.NewInstance(value.GetType());
            object clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
            CopyFields(value, clone, value.GetType(), map, depth + 1);
            return clone;
        }
    }
}
