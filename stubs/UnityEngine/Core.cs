// Plain stand-in for Unity's engine (UnityEngine): objects, game objects, components, behaviours, transforms, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static long lastId;
        [NonSerialized] internal long id = ++lastId;
        [NonSerialized] internal bool destroyed;
        string objectName = "";

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value;
        internal virtual bool IsDead => destroyed;
        internal static bool Alive(Object o) => o is not null && !o.IsDead;

        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !Alive(a), bNull = !Alive(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => id.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original) => Engine.Clone(original, null);
        public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);
        public static void Destroy(Object obj) { if (Alive(obj)) Engine.toDestroy.Add(obj); }
        public static void DontDestroyOnLoad(Object target) => Engine.KeepOnLoad(target);

        internal Object Copy() { var o = (Object)MemberwiseClone(); o.id = ++lastId; return o; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool active = true;
        internal bool isAsset;
        internal SceneData ownScene;
        /// <summary>
        /// Any string is accepted as a tag here, while Unity rejects a tag that is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        internal GameObject(bool bare) { }
        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tr = Array.IndexOf(components ?? Type.EmptyTypes, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            tr.go = this;
            this.components.Add(tr);
            Engine.Register(this);
            Engine.Register(tr);
            foreach (var t in components ?? Type.EmptyTypes)
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (tr.parentTr == null || tr.parentTr.go.activeInHierarchy);
        public Scene scene => new Scene(Root().ownScene);
        internal GameObject Root() => tr.root.go;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            // Activation here only wakes components that have not woken yet, and SetActive(false)
            // sends nothing, so no OnEnable or OnDisable reaches scripts as it does in Unity.
            if (value && activeInHierarchy) Engine.Activated(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(tr is RectTransform)) return tr.BecomeRect();
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (!isAsset) { Engine.Register(c); Engine.AwakeIfActive(c); }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken;
        public GameObject gameObject => go;
        public Transform transform => go.tr;
        public string tag { get => go.tag; set => go.tag = value; }
        internal override string GetName() => go.name;
        internal override void SetName(string value) => go.name = value;
        internal override bool IsDead => destroyed || go is null || go.destroyed;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        internal virtual void EngineAwake() { }   // engine-side part of Awake (e.g. EventSystem.current)
        internal virtual void EngineCloned() { }  // after Instantiate copied the fields: own copies of per-instance state
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled { get => isEnabled; set { if (isEnabled == value) return; isEnabled = value; EngineEnabledChanged(); } }
        public bool isActiveAndEnabled => isEnabled && go.activeInHierarchy;
        internal virtual void EngineEnabledChanged() { }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int yieldFrame;
        internal double resumeAt;
        internal bool done;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTr;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => parentTr == null ? localPos : parentTr.ToWorld(localPos);
            set => localPos = parentTr == null ? value : parentTr.ToLocal(value);
        }
        public Quaternion rotation
        {
            get => parentTr == null ? localRot : parentTr.rotation * localRot;
            set => localRot = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentTr == null ? localScl : Vector3.Scale(parentTr.lossyScale, localScl);

        // A point in this transform's space to world space, and back.
        internal Vector3 ToWorld(Vector3 p)
        {
            var q = localPos + localRot * Vector3.Scale(localScl, p);
            return parentTr == null ? q : parentTr.ToWorld(q);
        }
        internal Vector3 ToLocal(Vector3 w)
        {
            var q = Quaternion.Inverse(localRot) * ((parentTr == null ? w : parentTr.ToLocal(w)) - localPos);
            static float Div(float a, float s) => s == 0 ? 0 : a / s;
            return new Vector3(Div(q.x, localScl.x), Div(q.y, localScl.y), Div(q.z, localScl.z));
        }

        public Transform parent { get => parentTr; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.Find(c => c.go.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            for (var p = newParent; p != null; p = p.parentTr) if (p == this) return;
            var scene = go.Root().ownScene;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool wasActive = go.activeInHierarchy;
            parentTr?.children.Remove(this);
            parentTr = newParent;
            newParent?.children.Add(this);
            go.ownScene = scene;
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScl = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
            }
            if (!wasActive && go.activeInHierarchy) Engine.Activated(go);
        }

        // AddComponent<RectTransform>() on an object that has a plain Transform: the RectTransform takes its place.
        internal RectTransform BecomeRect()
        {
            var r = new RectTransform { go = go, localPos = localPos, localRot = localRot, localScl = localScl, parentTr = parentTr, children = children };
            if (parentTr != null) parentTr.children[parentTr.children.IndexOf(this)] = r;
            foreach (var c in children) c.parentTr = r;
            go.components[go.components.IndexOf(this)] = r;
            go.tr = r;
            destroyed = true;
            children = new List<Transform>();
            Engine.Register(r);
            return r;
        }
    }
}
