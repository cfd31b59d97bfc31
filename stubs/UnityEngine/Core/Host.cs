// Stand-in for the Unity engine (UnityEngine): the player loop (Host, the driver) and its object, scene and coroutine bookkeeping, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // The one class beyond Unity's API: the start and the tests fill the tables, then run frames.
    public static class Host
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly Dictionary<string, Action<GameObject>> Prefabs = new Dictionary<string, Action<GameObject>>();
        public static readonly List<string> BuildScenes = new List<string> { "TopScene" };
        public static readonly List<string> Errors = new List<string>();

        public static int FrameCount { get { return Time.frameCount; } }

        // True while a scene load or unload is pending or a web request (UnityWebRequest, WWW) is running.
        public static bool IsLoading { get { return Engine.sceneOps.Count > 0 || Networking.HttpFetch.Running > 0; } }

        // Destroys everything, clears loaded scenes, time and input; PlayerPrefs then live under the given folder.
        public static void Reset(string persistentDataPath)
        {
            Engine.Reset();
            Application.persistentDataPath = persistentDataPath;
            System.IO.Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.Unload();
            Time.Reset();
            Input.Reset();
            Random.InitState(0);
            lock (Errors)
            {
                Errors.Clear();
            }
        }

        public static void LoadFirstScene() { SceneManager.LoadScene(0); }
        public static void Frame() { Engine.RunFrame(); }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Engine.RunFrame();
            }
        }

        public static void Tap() { Input.QueueTap(); }
        // A finger down at the screen centre, moved by the given pixels over the frames, then up.
        public static void Drag(Vector2 by, int frames) { Input.QueueDrag(by, frames); }
        public static void PressKey(KeyCode key) { Input.QueueKey(key); }
        // IMGUI: the next pass's first GUILayout.Button whose text starts with these words is pressed;
        // the next TextField gets the typed text; GUILines holds what the last pass drew.
        public static void PressButton(string words) { GUILayout.pressed = words; }
        public static void TypeGUIText(string text) { GUILayout.typed = text; }
        public static IReadOnlyList<string> GUILines { get { return GUILayout.lines; } }

        // Of these audio sources, the one whose clip was played last, or null when none played.
        public static AudioSource LastPlayed(IEnumerable<AudioSource> sources)
        {
            AudioSource last = null;
            foreach (AudioSource source in sources)
            {
                if (source.playOrder > (last == null ? 0 : last.playOrder))
                {
                    last = source;
                }
            }
            return last;
        }

        public static IEnumerable<GameObject> AllObjects()
        {
            var result = new List<GameObject>();
            foreach (GameObject root in Engine.LiveRoots())
            {
                result.AddRange(root.Collect<Transform>(true, false, true).ConvertAll(t => t.gameObject));
            }
            return result;
        }

        public static string PathOf(Transform t)
        {
            return ReferenceEquals(t.m_Parent, null) ? t.gameObject.m_Name : PathOf(t.m_Parent) + "/" + t.gameObject.m_Name;
        }

        // For other stand-ins (asset bundles): the template root built from Prefabs[key], or null.
        internal static GameObject PrefabTemplate(string key) { return Engine.Prefab(key); }
    }

    internal static class Engine
    {
        internal sealed class SceneOp
        {
            internal SceneData scene;
            internal LoadSceneMode mode;
            internal AsyncOperation op;
            internal bool unload;
        }

        internal sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float due;
            internal float repeat;
        }

        enum Phase { Fixed, Normal, EndOfFrame }

        // Waits end when scaled time reaches them, give or take float rounding.
        static bool Reached(float due) { return Time.time >= due - 1E-04f; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static readonly List<SceneOp> sceneOps = new List<SceneOp>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Component> components = new List<Component>();
        static readonly Dictionary<int, SceneData> handles = new Dictionary<int, SceneData>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Component> startQueue = new List<Component>();
        static readonly Dictionary<string, GameObject> prefabTemplates = new Dictionary<string, GameObject>();
        static int nextHandle;
        internal static SceneData active, ddol, templates, buildTarget;

        static Engine() { Init(); }

        // New objects go into the scene being built, else the active scene.
        internal static SceneData Target { get { return buildTarget ?? active ?? ddol; } }

        static void Init()
        {
            ddol = NewScene("DontDestroyOnLoad");
            ddol.isLoaded = true;
            templates = new SceneData { name = "" };
            active = NewScene("");
            active.isLoaded = true;
            scenes.Add(active);
        }

        internal static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
            {
                DestroyGameObject(root);
            }
            foreach (IList list in new IList[] { roots, scenes, sceneOps, invokes, components, coroutines, destroyQueue, startQueue })
            {
                list.Clear();
            }
            handles.Clear();
            prefabTemplates.Clear();
            buildTarget = null;
            Init();
        }

        static SceneData NewScene(string name)
        {
            var s = new SceneData { handle = ++nextHandle, name = name, buildIndex = Host.BuildScenes.IndexOf(name) };
            handles[s.handle] = s;
            return s;
        }

        internal static SceneData SceneByHandle(int handle) { return handles.TryGetValue(handle, out SceneData s) ? s : null; }
        internal static Scene ToScene(SceneData s) { return s == null || s == templates ? default(Scene) : new Scene(s.handle); }
        internal static List<GameObject> LiveRoots() { return roots.FindAll(r => r.m_Scene != templates && !r.m_Destroyed); }
        static GameObject[] RootsOf(SceneData s) { return roots.FindAll(r => r.m_Scene == s).ToArray(); }

        internal static void RunFrame()
        {
            Time.BeginFrame();
            ProcessSceneOps();
            Input.BeginFrame();
            RunStarts();
            // FixedUpdate runs exactly once in every frame here, whatever time has passed; Unity
            // runs it zero or more times per frame to keep a fixed timestep.
            Broadcast(m => m.FixedUpdate);
            RunCoroutines(Phase.Fixed);
            RunStarts();
            Broadcast(m => m.Update);
            RunInvokes();
            RunCoroutines(Phase.Normal);
            Broadcast(m => m.LateUpdate);
            GUILayout.BeginPass();
            // OnGUI is called once per frame here, so a single pass both lays out and handles
            // input; Unity calls it several times per frame, once per GUI event such as Layout and
            // Repaint.
            Broadcast(m => m.OnGUI);
            GUILayout.EndPass();
            RunCoroutines(Phase.EndOfFrame);
            ProcessDestroyQueue();
            components.RemoveAll(c => c.m_Destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        // ---- lifecycle ----

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            c.m_Messages = Messages.For(c.GetType());
            go.m_Components.Add(c);
            components.Add(c);
            if (!(c is Transform))
            {
                WireFields(c, c.GetType(), go, 0, false);
            }
        }

        internal static object Call(Component c, MethodInfo m)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, c);
                return null;
            }
        }

        // Brings one component's Awake / OnEnable / OnDisable in line with its object's state.
        internal static void Sync(Component c)
        {
            if (c.m_Destroyed || c is Transform) return;
            GameObject go = c.m_GameObject;
            if (go.activeInHierarchy && !c.m_Awoken)
            {
                c.m_Awoken = true;
                Call(c, c.m_Messages.Awake);
                if (c.m_Destroyed) return;
            }
            bool want = go.activeInHierarchy && c.IsEnabled;
            if (want && !c.m_OnEnabled)
            {
                c.m_OnEnabled = true;
                if (!c.m_Started)
                {
                    startQueue.Add(c);
                }
                Call(c, c.m_Messages.OnEnable);
            }
            else if (!want && c.m_OnEnabled)
            {
                c.m_OnEnabled = false;
                Call(c, c.m_Messages.OnDisable);
            }
        }

        // After an object's active state or parent changed: its subtree's messages, and its coroutines stop if inactive.
        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Sync(c);
                if (c is MonoBehaviour mb && mb.m_Running > 0 && !go.activeInHierarchy)
                {
                    StopCoroutines(mb, x => true);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                Component[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (Component c in batch)
                {
                    if (c.m_Started || c.m_Destroyed || !c.m_OnEnabled) continue;
                    c.m_Started = true;
                    if (Call(c, c.m_Messages.Start) is IEnumerator routine && c is MonoBehaviour mb)
                    {
                        StartCoroutine(mb, routine, "Start");
                    }
                }
            }
        }

        static void Broadcast(Func<Messages, MethodInfo> pick)
        {
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = pick(c.m_Messages);
                if (m != null && c.m_Started && c.m_OnEnabled && !c.m_Destroyed)
                {
                    Call(c, m);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || !Reached(inv.due)) continue;
                inv.due += Math.Max(inv.repeat, 0.001f);
                if (inv.repeat <= 0f || !Object.Alive(inv.owner))
                {
                    invokes.Remove(inv);
                }
                MethodInfo m = Object.Alive(inv.owner) ? Messages.FindByName(inv.owner.GetType(), inv.method) : null;
                // A method name that is not found is skipped with no message; Unity logs an error
                // when an invoked method can't be called.
                if (m != null)
                {
                    Call(inv.owner, m);
                }
            }
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object o, float t) { destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

        static void ProcessDestroyQueue()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                List<KeyValuePair<Object, float>> due = destroyQueue.FindAll(d => Reached(d.Value));
                if (due.Count == 0) return;
                destroyQueue.RemoveAll(d => Reached(d.Value));
                foreach (KeyValuePair<Object, float> d in due)
                {
                    if (Object.Alive(d.Key))
                    {
                        DestroyNow(d.Key, false);
                    }
                }
            }
        }

        internal static void DestroyNow(Object o, bool allowDestroyingAssets)
        {
            if (o is GameObject go && (allowDestroyingAssets || go.SceneData != templates))
            {
                DestroyGameObject(go);
            }
            else if (o is GameObject || o is Transform)
            {
                // Destroying a Transform logs the asset message here; Unity instead logs that a
                // Transform can't be destroyed and that the game object should be destroyed.
                Debug.LogError("Destroying assets or transforms is not permitted to avoid data loss.");
            }
            else if (o is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                o.m_Destroyed = true;
            }
        }

        // OnDisable for the whole subtree first, then OnDestroy of every component that was awoken.
        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed || go.m_Dying) return;
            go.m_Dying = true;
            Refresh(go);
            DestroyTree(go);
            Transform parent = go.transform.m_Parent;
            if (ReferenceEquals(parent, null))
            {
                roots.Remove(go);
            }
            else
            {
                parent.m_Children.Remove(go.transform);
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                DestroyComponent(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            go.m_Destroyed = true;
            go.transform.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed || c is Transform) return;
            if (c.m_OnEnabled)
            {
                c.m_OnEnabled = false;
                Call(c, c.m_Messages.OnDisable);
            }
            if (c.m_Awoken)
            {
                Call(c, c.m_Messages.OnDestroy);
            }
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, x => true);
                invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
            }
            c.m_GameObject.m_Components.Remove(c);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (ReferenceEquals(owner.m_GameObject, null) || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            coroutines.Add(c);
            owner.m_Running++;
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            if (owner.m_Running == 0) return;
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && ReferenceEquals(c.owner, owner) && match(c))
                {
                    Finish(c);
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            c.owner.m_Running--;
        }

        // Runs a coroutine to its next yield. A yielded IEnumerator runs nested at once; when the whole coroutine
        // ends, those waiting on it go on in the same frame.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.owner);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (more && top.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                }
                else if (more)
                {
                    c.wait = top.Current;
                    c.waitFrame = Time.frameCount;
                    c.resumeAt = c.wait is WaitForSeconds w ? Time.time + w.m_Seconds : 0f;
                    return;
                }
                else if (c.stack.Pop() != null && c.stack.Count == 0)
                {
                    Finish(c);
                    foreach (Coroutine waiter in coroutines.ToArray())
                    {
                        if (!waiter.done && ReferenceEquals(waiter.wait, c))
                        {
                            Step(waiter);
                        }
                    }
                }
            }
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            bool later = Time.frameCount > c.waitFrame;
            if (c.wait is WaitForFixedUpdate) return phase == Phase.Fixed && later;
            if (c.wait is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Normal || !later) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return Reached(c.resumeAt);
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void RunCoroutines(Phase phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && Ready(c, phase))
                {
                    Step(c);
                }
            }
        }

        // ---- scenes ----

        internal static AsyncOperation RequestLoad(string name, LoadSceneMode mode, bool isAsync)
        {
            if (name == null || !Host.Scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new SceneOp { scene = NewScene(name), mode = mode, op = isAsync ? new AsyncOperation() : null };
            sceneOps.Add(op);
            return op.op;
        }

        internal static AsyncOperation RequestUnload(SceneData s)
        {
            if (s == null || s == ddol) return null;
            var op = new SceneOp { scene = s, unload = true, op = new AsyncOperation() };
            sceneOps.Add(op);
            return op.op;
        }

        // At the start of a frame: unloads, synchronous loads, and the first async load (held at 0.9 until
        // allowSceneActivation; later async loads queue behind it).
        static void ProcessSceneOps()
        {
            bool blocked = false;
            foreach (SceneOp op in sceneOps.ToArray())
            {
                if (!sceneOps.Contains(op) || (op.op != null && !op.unload && blocked)) continue;
                if (op.op != null && !op.unload)
                {
                    // Progress jumps straight to 0.9 and the scene is built in one step by its
                    // Host.Scenes action, with no data read; in Unity progress rises as the
                    // scene's data loads.
                    op.op.m_Progress = Math.Max(op.op.m_Progress, 0.9f);
                    blocked = !op.op.allowSceneActivation;
                    if (blocked) continue;
                }
                sceneOps.Remove(op);
                if (op.unload)
                {
                    Unload(op.scene);
                }
                else
                {
                    Load(op);
                }
                op.op?.SetDone();
            }
        }

        // A Single load destroys all but DontDestroyOnLoad objects first. The built scene is wired, then its
        // active components get Awake/OnEnable, then sceneLoaded is raised.
        static void Load(SceneOp op)
        {
            SceneData s = op.scene;
            if (op.mode == LoadSceneMode.Single)
            {
                foreach (GameObject root in roots.ToArray())
                {
                    if (root.m_Scene != ddol && root.m_Scene != templates)
                    {
                        DestroyGameObject(root);
                    }
                }
                foreach (SceneData loaded in scenes.ToArray())
                {
                    Unload(loaded);
                }
            }
            s.building = true;
            scenes.Add(s);
            SceneData previous = buildTarget;
            buildTarget = s;
            try
            {
                Host.Scenes[s.name]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            foreach (GameObject root in RootsOf(s))
            {
                Wire(root, 0);
            }
            buildTarget = previous;
            s.building = false;
            s.isLoaded = true;
            if (op.mode == LoadSceneMode.Single || active == null)
            {
                active = s;
            }
            foreach (GameObject root in RootsOf(s))
            {
                Refresh(root);
            }
            SceneManager.RaiseLoaded(ToScene(s), op.mode);
        }

        // Unloading a scene still waiting to load cancels that load.
        static void Unload(SceneData s)
        {
            SceneOp pending = sceneOps.Find(o => !o.unload && o.scene == s);
            if (pending != null)
            {
                sceneOps.Remove(pending);
                pending.op?.SetDone();
            }
            else if (scenes.Contains(s))
            {
                foreach (GameObject root in RootsOf(s))
                {
                    DestroyGameObject(root);
                }
                scenes.Remove(s);
                s.isLoaded = false;
                if (active == s)
                {
                    // Unloading the only loaded scene is allowed here and leaves no active scene;
                    // Unity refuses to unload the last loaded scene.
                    active = scenes.Count > 0 ? scenes[0] : null;
                }
                SceneManager.RaiseUnloaded(ToScene(s));
            }
            handles.Remove(s.handle);
        }

        internal static void Raise(Delegate handlers, Action<Delegate> invoke)
        {
            foreach (Delegate d in handlers?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    invoke(d);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // ---- prefabs, finding ----

        // A prefab is an inactive template outside every scene, built once from Host.Prefabs and wired.
        internal static GameObject Prefab(string key)
        {
            if (prefabTemplates.TryGetValue(key, out GameObject template) && Object.Alive(template)) return template;
            if (!Host.Prefabs.TryGetValue(key, out Action<GameObject> build)) return null;
            SceneData previous = buildTarget;
            buildTarget = templates;
            var root = new GameObject(key.Substring(key.LastIndexOf('/') + 1));
            try
            {
                build(root);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            Wire(root, 0);
            buildTarget = previous;
            return prefabTemplates[key] = root;
        }

        internal static List<T> Find<T>(Type type, bool includeInactive) where T : Object
        {
            var result = new List<T>();
            // With includeInactive the roots of prefab templates are searched too, so their
            // objects can be returned; Unity's object searches leave prefab assets out.
            foreach (GameObject root in includeInactive ? roots.ToArray() : LiveRoots().ToArray())
            {
                FindIn(root, type, includeInactive, result);
            }
            return result;
        }

        static void FindIn<T>(GameObject go, Type type, bool includeInactive, List<T> result) where T : Object
        {
            if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) return;
            if (type.IsInstanceOfType(go))
            {
                result.Add((T)(Object)go);
            }
            result.AddRange(go.Collect<T>(false, false, true, type));
            foreach (Transform child in go.transform.m_Children)
            {
                FindIn(child.gameObject, type, includeInactive, result);
            }
        }

        // ---- scene wiring: stands in for the references an editor scene holds ----

        internal static bool IsEngineType(Type t) { return (t.Namespace ?? "").StartsWith("UnityEngine"); }

        internal static bool IsSerialized(FieldInfo f)
        {
#pragma warning disable SYSLIB0050
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        // What Unity's serializer keeps: simple values, Unity objects, lists and arrays of those, [Serializable] classes.
        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t)) return false;
            return IsEngineType(t) || (!(t.Namespace ?? "").StartsWith("System") && t.IsSerializable);
#pragma warning restore SYSLIB0050
        }

        static void Wire(GameObject go, int depth)
        {
            Transform[] children = go.transform.m_Children.ToArray();
            foreach (Component c in go.m_Components.ToArray())
            {
                WireFields(c, c.GetType(), go, depth, true);
            }
            foreach (Transform child in children)
            {
                Wire(child.gameObject, depth);
            }
        }

        // Null serialized fields: strings become "", arrays and lists empty, serializable classes new; with
        // makeObjects, GameObject / Transform / concrete Component fields get a new child named after the field.
        internal static void WireFields(object target, Type type, GameObject host, int depth, bool makeObjects)
        {
            for (Type t = type; t != null && t != typeof(object) && !IsEngineType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (!IsSerialized(f) || !IsSerializableType(ft) || ft.IsValueType) continue;
                    object v = f.GetValue(target);
                    if (typeof(Object).IsAssignableFrom(ft))
                    {
                        // An unassigned GameObject, Transform or concrete component field gets a
                        // new child object here; in Unity such a field stays null unless the scene
                        // or prefab assigns it.
                        if (makeObjects && depth < 3 && !Object.Alive(v as Object) && MakeChild(ft, f.Name, host, depth) is Object made)
                        {
                            f.SetValue(target, made);
                        }
                        continue;
                    }
                    if (v == null)
                    {
                        // Nested serializable classes are created only down to depth 3 here and
                        // stay null below it; Unity's serializer nests up to 10 levels.
                        v = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : depth < 3 ? NewInstance(ft) : null;
                        f.SetValue(target, v);
                    }
                    if (v != null && !(v is string) && !(v is IList) && !IsEngineType(ft) && depth < 3)
                    {
                        WireFields(v, v.GetType(), host, depth + 1, makeObjects);
                    }
                }
            }
        }

        internal static object NewInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (Exception)
            {
                return null;
            }
        }

        static Object MakeChild(Type ft, string name, GameObject host, int depth)
        {
            bool isComponent = typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.ContainsGenericParameters
                && ft != typeof(Component) && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour)
                && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            if (ft != typeof(GameObject) && !isComponent) return null;
            var child = new GameObject(name);
            child.transform.SetParent(host.transform, false);
            if (ft == typeof(GameObject)) return child;
            Component c = child.AddComponent(ft);
            Wire(child, depth + 1);
            return c;
        }
    }
}
