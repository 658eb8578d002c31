// Stand-in for the engine's player loop: the host that owns the objects and scenes, calls the
// components' messages in the engine's order each frame and prints the screen. The example and
// the tests drive the game through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal const int PrefabScene = -1, KeptScene = -2;
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Object obj, float at)> timedDestroys = new List<(Object, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static int suspend, nextSceneHandle;
        static string pendingScene;
        static bool inEndOfFrame;

        internal static int CurrentSceneHandle { get; private set; }
        internal static string ActiveSceneName { get; private set; } = "";
        public static int FrameCount { get; private set; }
        /// <summary>Set by Application.Quit: the host stops.</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>
        /// Frame hands this fixed step to Time every frame, whereas Unity's frame time is the real
        /// time the previous frame took.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        /// <summary>Registers a scene by name; building it creates its objects.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        internal static bool HasScene(string name) => name != null && scenes.ContainsKey(name);
        internal static void RequestScene(string name) => pendingScene = name;

        /// <summary>Loads a scene at once, as the player does at start.</summary>
        public static void Start(string sceneName)
        {
            pendingScene = sceneName;
            LoadPendingScene();
        }

        /// <summary>Turns an object tree into a prefab: outside any scene, never updated or found.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            SetScene(go, PrefabScene);
            return go;
        }

        /// <summary>Destroys every object and clears the host's state, for a fresh run.</summary>
        public static void Reset()
        {
            foreach (var go in all.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
            all.Clear(); pendingStart.Clear(); coroutines.Clear(); invokes.Clear();
            destroyQueue.Clear(); timedDestroys.Clear(); pendingScene = null; QuitRequested = false;
            Time.Reset(); Input.Reset(); Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Frame();
        }

        public static void Frame()
        {
            FrameCount++;
            Input.BeginFrame();
            Time.BeginFrame(FrameTime);
            RunStarts();
            Time.fixedAccumulator += Time.deltaTime;
            while (Time.fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                Time.fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            Broadcast("Update");
            RunCoroutines(false);
            RunInvokes();
            Broadcast("LateUpdate");
            // OnGUI runs here only once per queued key event, and not at all in a frame without
            // one; Unity also calls OnGUI for its layout and repaint events every frame.
            foreach (var e in Input.KeyEvents())
            {
                Event.current = e;
                Broadcast("OnGUI");
            }
            Event.current = null;
            inEndOfFrame = true;
            RunCoroutines(true);
            inEndOfFrame = false;
            foreach (var t in timedDestroys.Where(t => t.at <= Time.time).ToArray())
            {
                timedDestroys.Remove(t);
                DestroyNow(t.obj);
            }
            FlushDestroys();
            if (pendingScene != null) LoadPendingScene();
        }

        static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        static void LoadPendingScene()
        {
            var name = pendingScene;
            pendingScene = null;
            foreach (var go in all.Where(g => g.transform.parent == null && g.sceneHandle >= 0).ToArray()) DestroyNow(go);
            CurrentSceneHandle = ++nextSceneHandle;
            ActiveSceneName = name;
            suspend++;
            try { scenes[name](); }
            finally { suspend--; }
            foreach (var go in all.Where(g => g.sceneHandle == CurrentSceneHandle && g.transform.parent == null).ToArray())
                AwakenTree(go);
            Time.levelLoadTime = Time.time;
            SceneManager.RaiseSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
            FlushDestroys(); // an object destroyed while the scene loads never starts
        }

        /// <summary>The live objects of the loaded scenes, in hierarchy order.</summary>
        internal static List<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            foreach (var go in all.ToArray())
                if (go.transform.parent == null && go.sceneHandle != PrefabScene && !go.destroyed) AddTree(go, list);
            return list;
        }

        static void AddTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var child in go.transform.children.ToArray()) AddTree(child.gameObject, list);
        }

        /// <summary>Prints one line an active object: its path and what a player would see of it.</summary>
        public static void Show(System.IO.TextWriter output = null)
        {
            output ??= Console.Out;
            foreach (var go in SceneObjects().Where(g => g.activeInHierarchy))
            {
                var parts = go.components.Where(c => !c.destroyed).Select(c => c.Describe()).Where(d => d != null).ToArray();
                output.WriteLine(PathOf(go) + (parts.Length > 0 ? ": " + string.Join("; ", parts) : ""));
            }
        }

        public static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        /// <summary>Finds an object of the loaded scenes by name or path, active or not.</summary>
        public static GameObject FindAny(string nameOrPath) =>
            SceneObjects().FirstOrDefault(g => g.name == nameOrPath || PathOf(g) == nameOrPath);

        // ---------------- objects and components ----------------

        internal static void Register(GameObject go) => all.Add(go);

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
        }

        /// <summary>
        /// Gives a new script's empty serialized fields their values, as the engine's serializer does:
        /// strings, arrays, lists, events and [Serializable] classes.
        /// </summary>
        internal static void FillSerialized(Component c)
        {
            for (var t = c.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
                foreach (var f in t.GetFields(Members))
                {
                    var type = f.FieldType;
                    if (f.IsInitOnly || f.GetValue(c) != null || (!f.IsPublic && !f.IsDefined(typeof(SerializeField)))) continue;
                    if (type == typeof(string)) f.SetValue(c, "");
                    else if (type.IsArray) f.SetValue(c, Array.CreateInstance(type.GetElementType(), 0));
                    else if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract
                        || (type.IsGenericType ? type.GetGenericTypeDefinition() == typeof(List<>) : type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)))
                        f.SetValue(c, Activator.CreateInstance(type, true));
                }
        }

        internal static void ReplaceTransform(GameObject go, Transform rect)
        {
            var old = go.transform;
            rect.owner = go;
            rect.parentTransform = old.parentTransform;
            if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rect;
            foreach (var child in old.children) { child.parentTransform = rect; rect.children.Add(child); }
            go.components[0] = rect;
            old.destroyed = true;
        }

        static void SetScene(GameObject go, int handle)
        {
            go.sceneHandle = handle;
            foreach (var child in go.transform.children) SetScene(child.gameObject, handle);
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // The whole root tree is kept here even when target is a child; Unity keeps only root
            // objects and logs a warning for a child.
            if (go != null && go.sceneHandle != PrefabScene) SetScene(go.transform.root.gameObject, KeptScene);
        }

        static bool Live(GameObject go) => go.sceneHandle != PrefabScene && suspend == 0 && !go.destroyed;

        internal static void Awaken(Component c)
        {
            if (!Live(c.owner) || !c.owner.activeInHierarchy) return;
            DoAwake(c);
        }

        static void DoAwake(Component c)
        {
            c.awoken = true;
            if (c is MonoBehaviour) pendingStart.Add(c);
            Call(c, "Awake");
            if (c is Behaviour b && b.enabled && !c.destroyed) Call(c, "OnEnable");
        }

        static void AwakenTree(GameObject go)
        {
            if (!go.activeInHierarchy || go.destroyed) return;
            foreach (var c in go.components.ToArray())
                if (!c.awoken && !c.destroyed) DoAwake(c);
            foreach (var child in go.transform.children.ToArray()) AwakenTree(child.gameObject);
        }

        internal static HashSet<Component> ActiveComponents(GameObject go)
        {
            var set = new HashSet<Component>();
            if (go == null) return set;
            foreach (var g in go.GetComponentsInChildren<Transform>(false)) set.UnionWith(g.gameObject.components);
            return set;
        }

        internal static void ActivityChanged(GameObject go, HashSet<Component> before)
        {
            if (!Live(go)) return;
            var now = ActiveComponents(go);
            foreach (var c in before)
                if (!now.Contains(c) && c.awoken)
                {
                    if (c is Behaviour b && b.enabled) Call(c, "OnDisable");
                    coroutines.RemoveAll(co => co.owner == c);
                }
            foreach (var c in now)
                if (!before.Contains(c) && !c.destroyed)
                {
                    if (!c.awoken) DoAwake(c);
                    else if (c is Behaviour b && b.enabled) Call(c, "OnEnable");
                }
        }

        internal static void Reparented(GameObject go, HashSet<Component> before)
        {
            var parent = go.transform.parent;
            if (parent != null && go.sceneHandle != parent.gameObject.sceneHandle && suspend == 0) SetScene(go, parent.gameObject.sceneHandle);
            ActivityChanged(go, before);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t > 0f) timedDestroys.Add((obj, Time.time + t));
            else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                AddTree(go, tree);
                var parts = tree.SelectMany(g => g.components).ToList();
                foreach (var c in parts)
                    if (c.awoken && c is Behaviour b && b.enabled && c.owner.activeInHierarchy) Call(c, "OnDisable");
                foreach (var c in parts)
                    if (c.awoken) Call(c, "OnDestroy");
                go.transform.parentTransform?.children.Remove(go.transform);
                foreach (var c in parts) Forget(c);
                foreach (var g in tree) { g.destroyed = true; all.Remove(g); }
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is ignored silently in this stub; Unity refuses it too
                // but logs an error asking for the game object to be destroyed instead.
                if (c is Transform) return;
                if (c.awoken && c is Behaviour b && b.enabled && c.owner.activeInHierarchy) Call(c, "OnDisable");
                if (c.awoken) Call(c, "OnDestroy");
                c.owner.components.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            coroutines.RemoveAll(co => co.owner == c);
            invokes.RemoveAll(i => i.owner == c);
            pendingStart.Remove(c);
        }

        // ---------------- cloning ----------------

        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            // Only game objects and components can be cloned here; Unity's Instantiate also copies
            // other objects such as ScriptableObject assets.
            if (sourceObject == null) throw new ArgumentException("Only objects and their parts can be instantiated here.");
            var map = new Dictionary<Object, Object>();
            GameObject root;
            suspend++;
            try
            {
                root = CloneStructure(sourceObject, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
                root.name = sourceObject.name + "(Clone)";
                if (parent != null)
                {
                    root.transform.SetParent(parent, false);
                    SetScene(root, parent.gameObject.sceneHandle);
                }
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            finally { suspend--; }
            if (root.sceneHandle != PrefabScene) AwakenTree(root);
            return (T)map[original];
        }

        static GameObject CloneStructure(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = source.transform is RectTransform
                ? new GameObject(source.name, typeof(RectTransform))
                : new GameObject(source.name);
            if (source.transform is RectTransform from && copy.transform is RectTransform to)
            {
                to.sizeDelta = from.sizeDelta; to.anchoredPosition = from.anchoredPosition;
            }
            copy.tag = source.tag; copy.layer = source.layer; copy.activeSelfFlag = source.activeSelfFlag;
            copy.transform.CopyFrom(source.transform);
            map[source] = copy; map[source.transform] = copy.transform;
            foreach (var c in source.components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(copy, clone);
                map[c] = clone;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneStructure(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static readonly Assembly engine = typeof(Object).Assembly;

        /// <summary>
        /// Copies the fields the engine would serialize: every field of the engine's own parts, and
        /// the public or [SerializeField] fields of the game's scripts, re-pointing references into
        /// the cloned tree.
        /// </summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool own = t.Assembly == engine;
                foreach (var f in t.GetFields(Members))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!own && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    var value = f.GetValue(from);
                    // Any value-type value passes this check, so a public field of a custom struct
                    // without [Serializable] is copied here; Unity does not serialize such a
                    // field, so its clone keeps the field's initial value.
                    if (!own && !Serializable(value)) continue;
                    f.SetValue(to, CloneValue(value, map, own));
                }
            }
        }

        static bool Serializable(object v) => v == null || v is Object || v is string || v is UnityEngine.Events.UnityEventBase
            || v.GetType().IsPrimitive || v.GetType().IsEnum || v.GetType().IsValueType || v is Array
            || (v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            || v.GetType().IsDefined(typeof(SerializableAttribute), false);

        static object CloneValue(object v, Dictionary<Object, Object> map, bool own)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return v;
                case UnityEngine.Events.UnityEventBase e: return e.Copy();
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CloneValue(a.GetValue(i), map, own), i);
                    return arr;
                case IList list when v.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) newList.Add(CloneValue(item, map, own));
                    return newList;
            }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || type.IsValueType || own || !type.IsDefined(typeof(SerializableAttribute), false)) return v;
            var inner = Activator.CreateInstance(type, true);
            CopyFields(v, inner, map);
            return inner;
        }

        // ---------------- messages ----------------

        static MethodInfo Find(Type type, string name, bool withArgument)
        {
            if (methods.TryGetValue((type, name, withArgument), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && (t.Assembly != engine || t.IsSubclassOf(typeof(MonoBehaviour))) && m == null; t = t.BaseType)
            {
                var candidates = t.GetMethods(Members).Where(x => x.Name == name).ToArray();
                m = candidates.FirstOrDefault(x => x.GetParameters().Length == (withArgument ? 1 : 0))
                    ?? candidates.FirstOrDefault(x => x.GetParameters().Length == 0);
            }
            return methods[(type, name, withArgument)] = m;
        }

        /// <summary>Calls a message method by name; an exception inside is logged, as the engine does.</summary>
        internal static object Call(Component c, string name, object argument = null, bool withArgument = false)
        {
            var m = Find(c.GetType(), name, withArgument);
            if (m == null) return null;
            try
            {
                return m.Invoke(c, m.GetParameters().Length == 1 ? new[] { argument } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static bool HasMethod(Component c, string name) => Find(c.GetType(), name, false) != null;

        internal static void SendMessage(GameObject go, string name, object value, bool requireReceiver)
        {
            bool received = false;
            // Inactive objects receive the message here too; Unity sends no messages to an
            // inactive object.
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour && Find(c.GetType(), name, value != null) != null)
                {
                    received = true;
                    Call(c, name, value, value != null);
                }
            if (!received && requireReceiver) Debug.LogError($"SendMessage {name} has no receiver!");
        }

        /// <summary>Sends a message such as OnCollisionEnter to every enabled script of an object.</summary>
        public static void Message(GameObject go, string name, object argument)
        {
            if (go == null || !go.activeInHierarchy) return;
            // Disabled scripts are skipped here, whereas Unity also sends collision and trigger
            // messages to disabled scripts.
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour b && b.enabled && b.awoken && !b.destroyed) Call(c, name, argument, true);
        }

        static void Broadcast(string name)
        {
            foreach (var go in SceneObjects())
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour b && b.started && b.enabled && !b.destroyed && go.activeInHierarchy && Find(c.GetType(), name, false) != null)
                        Call(c, name);
        }

        /// <summary>Runs the Start of each newly active script, as the engine does before a frame.</summary>
        public static void RunStarts()
        {
            foreach (var c in pendingStart.ToArray())
            {
                if (c.destroyed) { pendingStart.Remove(c); continue; }
                if (!c.owner.activeInHierarchy || (c is Behaviour b && !b.enabled)) continue;
                pendingStart.Remove(c);
                c.started = true;
                if (Call(c, "Start") is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
        }

        // ---------------- coroutines and Invoke ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { co.stopped = true; coroutines.Remove(co); return; }
            co.yieldedFrame = FrameCount;
            co.yieldedAtEnd = inEndOfFrame;
            switch (co.routine.Current)
            {
                case WaitForSeconds w: co.waitKind = 1; co.resumeAt = Time.time + w.seconds; break;
                case WaitForEndOfFrame _: co.waitKind = 2; break;
                // Any other yielded value, including a nested Coroutine or IEnumerator, resumes
                // the routine on the next frame here; Unity waits for a nested coroutine to
                // finish.
                default: co.waitKind = 0; break;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.stopped || co.owner == null) { coroutines.Remove(co); continue; }
                bool due = endOfFrame
                    ? co.waitKind == 2 && (co.yieldedFrame < FrameCount || !co.yieldedAtEnd)
                    : co.yieldedFrame < FrameCount && (co.waitKind == 0 || (co.waitKind == 1 && Time.time >= co.resumeAt));
                if (due) Step(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner && (routine == null || c.routine == routine))) co.stopped = true;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time) => invokes.Add((owner, method, Time.time + time));
        internal static void CancelInvoke(MonoBehaviour owner, string method) => invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Any(i => i.owner == owner && i.method == method);

        static void RunInvokes()
        {
            // An Invoke naming a method the script lacks is dropped silently here, since Call
            // returns null; Unity logs an error that the method couldn't be called.
            foreach (var i in invokes.ToArray())
                if (i.at <= Time.time && invokes.Remove(i) && i.owner != null) Call(i.owner, i.method);
        }
    }
}
