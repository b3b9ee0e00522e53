// Plain stand-in for Unity's engine (UnityEngine): the frame loop, lifecycle messages, Instantiate/Destroy, and the host's entry UnityHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    // What the host (the example, the tests) calls to play Unity's part. Not part of Unity.
    public static class UnityHost
    {
        public static void Frame(float deltaTime) => Engine.Frame(deltaTime);
        public static void RegisterScene(int index, Action build) => Engine.builders[index] = build;
        public static void RegisterAsset(string path, Object asset) => Engine.RegisterAsset(path, asset);
        public static bool QuitCalled => Engine.quitCalled;
        public static void SetMouse(Vector3 position, bool held) { Input.hostPosition = position; Input.hostHeld = held; }
        // As the event system: only an enabled, interactable button on an object active in hierarchy is pressed.
        public static void Click(GameObject go)
        {
            var button = go.GetComponent<Button>();
            if (button == null || !button.isActiveAndEnabled || !button.interactable) return;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(go);
            button.onClick.Invoke();
        }
        public static string PersistentDataPath
        {
            get
            {
                if (Engine.persistentPath == null)
                {
                    // The folder is a fixed one under the user's local application data, or under
                    // the temp folder when that path is empty, while Unity builds
                    // persistentDataPath from the company and product names.
                    var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    Engine.persistentPath = Path.Combine(root.Length > 0 ? root : Path.GetTempPath(), "TheRayOfSunlight");
                    Directory.CreateDirectory(Engine.persistentPath);
                }
                return Engine.persistentPath;
            }
            set => Engine.persistentPath = value;
        }
        public static void Reset() => Engine.Reset();
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<AudioSource> sources = new List<AudioSource>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static readonly List<(int index, LoadSceneMode mode)> pendingLoads = new List<(int, LoadSceneMode)>();
        internal static readonly SceneData keptScene = new SceneData(-1);
        internal static SceneData building;
        internal static bool quitCalled;
        internal static string persistentPath;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // ---- registration and lifecycle ----
        internal static void Register(GameObject go)
        {
            go.ownScene = building ?? (loaded.Count > 0 ? loaded[0] : null);
            objects.Add(go);
        }
        internal static void Register(Component c)
        {
            components.Add(c);
            if (c is MonoBehaviour b) behaviours.Add(b);
            if (c is Collider2D col) colliders.Add(col);
            if (c is Camera cam) cameras.Add(cam);
            if (c is AudioSource src) sources.Add(src);
        }
        internal static void AwakeIfActive(Component c)
        {
            if (building == null && c.go.activeInHierarchy) Awake(c);
        }
        static void Awake(Component c)
        {
            if (c.awoken || c.IsDead) return;
            c.awoken = true;
            c.EngineAwake();
            if (c is MonoBehaviour) Send(c, "Awake");
        }
        // An object just became active in hierarchy: Awake what has not woken in the active part of its subtree.
        internal static void Activated(GameObject go)
        {
            if (building != null || go.isAsset || go.destroyed) return;
            foreach (var c in go.components.ToArray()) Awake(c);
            foreach (var child in go.tr.children.ToArray()) if (child.go.active) Activated(child.go);
        }
        static void AwakePending()
        {
            foreach (var c in components.ToArray()) if (!c.awoken && !c.IsDead && c.go.activeInHierarchy) Awake(c);
        }

        // A message by name, private ones and inherited private ones too; with no parameter or one.
        static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
            return messages[(type, name)] = m;
        }
        internal static void Send(Component c, string name, object arg = null)
        {
            var m = FindMessage(c.GetType(), name);
            if (m == null) return;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }
        internal static void SendToObject(GameObject go, string name, object arg)
        {
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour && !c.IsDead) Send(c, name, arg);
        }
        // Like Unity, an exception in a script is logged and the frame goes on.
        internal static void Report(Exception e) => Console.Error.WriteLine(e);

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            Step(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }
        static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
            }
            catch (Exception e) { co.done = true; Report(e); return; }
            co.yieldFrame = Time.frameCount;
            // Any yielded value other than WaitForSeconds, including another Coroutine or
            // IEnumerator, resumes on the next frame here; Unity waits for a yielded Coroutine to
            // finish first.
            co.resumeAt = co.routine.Current is WaitForSeconds w ? Time.timeD + w.seconds : 0;
        }
        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                // Only a destroyed owner ends its coroutines here; in Unity, deactivating the
                // owner's game object also stops them.
                if (co.owner.IsDead) { co.done = true; continue; }
                if (Time.frameCount > co.yieldFrame && Time.timeD >= co.resumeAt - 1e-6) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- the frame ----
        internal static void Frame(float dt)
        {
            Time.Advance(dt);
            LoadPendingScenes();
            Input.Advance();
            Physics2D.SendTriggers();
            bool more = true;
            while (more)
            {
                more = false;
                foreach (var b in behaviours.ToArray())
                    if (!b.started && b.awoken && !b.IsDead && b.isActiveAndEnabled) { b.started = true; more = true; Send(b, "Start"); }
            }
            // Only Start and Update are sent in the frame; no FixedUpdate or LateUpdate is sent,
            // unlike Unity.
            foreach (var b in behaviours.ToArray())
                if (b.started && !b.IsDead && b.isActiveAndEnabled) Send(b, "Update");
            RunCoroutines();
            DestroyPending();
            foreach (var s in sources.ToArray()) if (!s.IsDead) s.Advance(Time.deltaTime);
        }

        static void LoadPendingScenes()
        {
            while (pendingLoads.Count > 0)
            {
                var (index, mode) = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                if (mode == LoadSceneMode.Single)
                {
                    foreach (var s in loaded) foreach (var go in RootsOf(s)) DestroyNow(go);
                    loaded.Clear();
                    Compact();
                }
                var scene = new SceneData(index);
                loaded.Add(scene);
                building = scene;
                try
                {
                    if (builders.TryGetValue(index, out var build)) build();
                    else Console.Error.WriteLine("UnityHost: no builder registered for scene " + index);
                }
                finally { building = null; }
                AwakePending();
            }
        }

        internal static List<GameObject> RootsOf(SceneData s) =>
            objects.FindAll(go => !go.destroyed && go.tr.parentTr == null && go.ownScene == s);

        internal static void Unload(SceneData s)
        {
            loaded.Remove(s);
            toDestroy.AddRange(RootsOf(s));
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (go != null) go.Root().ownScene = keptScene;
        }

        // ---- destroy ----
        static void DestroyPending()
        {
            var list = toDestroy.ToArray();
            toDestroy.Clear();
            foreach (var o in list) DestroyNow(o);
            Compact();
        }
        internal static void DestroyNow(Object o)
        {
            // Destroying sends no OnDisable or OnDestroy message to scripts here, which Unity
            // does.
            if (o is GameObject go)
            {
                if (go.destroyed) return;
                go.tr.parentTr?.children.Remove(go.tr);
                MarkDestroyed(go);
            }
            else if (o is Transform t) DestroyNow(t.go);
            else if (o is Component c) { c.destroyed = true; c.go.components.Remove(c); }
            else if (o is not null) o.destroyed = true;
        }
        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
            foreach (var child in go.tr.children) MarkDestroyed(child.go);
        }
        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.IsDead);
            behaviours.RemoveAll(c => c.IsDead);
            colliders.RemoveAll(c => c.IsDead);
            cameras.RemoveAll(c => c.IsDead);
            sources.RemoveAll(c => c.IsDead);
        }

        // ---- assets ----
        internal static void RegisterAsset(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject go)
            {
                go.tr.SetParent(null, true);
                MakeAsset(go);
            }
        }
        // A registered prefab lives outside every scene: no messages, no physics, not a scene root.
        static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            go.ownScene = null;
            objects.Remove(go);
            foreach (var c in go.components)
            {
                components.Remove(c);
                if (c is MonoBehaviour b) behaviours.Remove(b);
                if (c is Collider2D col) colliders.Remove(col);
                if (c is Camera cam) cameras.Remove(cam);
                if (c is AudioSource s) sources.Remove(s);
            }
            foreach (var child in go.tr.children) MakeAsset(child.go);
        }

        // ---- Instantiate: a deep copy of the hierarchy, references into it remapped to the copies ----
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is Component oc)
            {
                var copy = (GameObject)Clone(oc.go, parent);
                return copy.components[oc.go.components.IndexOf(oc)];
            }
            if (!(original is GameObject src)) return original.Copy();

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            var made = new List<GameObject>();
            GameObject Make(GameObject s)
            {
                var d = new GameObject(true) { name = s.name, tag = s.tag, active = s.active };
                map[s] = d;
                made.Add(d);
                foreach (var c in s.components)
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.go = d;
                    d.components.Add(n);
                    if (n is Transform nt) d.tr = nt;
                    map[c] = n;
                    pairs.Add((c, n));
                }
                foreach (var child in s.tr.children)
                {
                    var dc = Make(child.go);
                    dc.tr.parentTr = d.tr;
                    d.tr.children.Add(dc.tr);
                }
                return d;
            }
            var root = Make(src);
            root.name = src.name + "(Clone)";
            foreach (var (from, to) in pairs) { CopyFields(from, to, map); to.EngineCloned(); }
            foreach (var go in made) Register(go);
            foreach (var (_, to) in pairs) Register(to);
            if (parent != null) { root.tr.parentTr = parent; parent.children.Add(root.tr); }
            if (building == null && root.activeInHierarchy) Activated(root);
            return root;
        }
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(to, Remap(f.GetValue(from), map));
        }
        static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out var n) ? n : o;
                case Array a when a.Rank == 1:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Remap(arr.GetValue(i), map), i);
                    return arr;
                case IList l when l.GetType().IsGenericType && l.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var x in l) list.Add(Remap(x, map));
                    return list;
                default: return v;
            }
        }

        // ---- reset for tests ----
        internal static void Reset()
        {
            foreach (var go in objects) MarkDestroyed(go);
            objects.Clear(); components.Clear(); behaviours.Clear(); colliders.Clear(); cameras.Clear(); sources.Clear();
            coroutines.Clear(); toDestroy.Clear(); builders.Clear(); assets.Clear(); loaded.Clear(); pendingLoads.Clear();
            Physics2D.touching.Clear();
            building = null;
            quitCalled = false;
            Time.ResetAll();
            Input.ResetAll();
            EventSystem.current = null;
            Random.Reseed();
            AudioListener.volume = 1f;
        }
    }
}
