// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement, TMPro): objects with Unity's null
// check, hierarchies and transforms, components, assets and a frame loop. Nothing is drawn: a mesh is a
// name, bounds and a vertex count. Maths is done with System.Numerics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Il2CppInterop.Runtime.InteropTypes;
using Num = System.Numerics;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public class Object : Il2CppSystem.Object
    {
        private static int lastId;
        private int id = --lastId;
        private string objectName = "";
        internal bool destroyed, marked;
        internal static readonly List<Object> Doomed = new();

        public Object() { }

        public Object(IntPtr pointer) : base(pointer) { }

        public virtual string name { get => objectName; set => objectName = value ?? ""; }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => id;

        internal void NewIdentity() { id = --lastId; Pointer = new Il2CppObjectBase().Pointer; }

        private static bool Alive(Object o) => o is not null && !o.destroyed;

        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => Alive(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);

        public override int GetHashCode() => id;

        /// <summary>
        /// Gives the short type name, while Unity writes the namespace-qualified one, as in
        /// UnityEngine.GameObject.
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        /// <summary>Marks the object; it is destroyed at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!Alive(obj) || obj.marked) return;
            obj.marked = true;
            Doomed.Add(obj);
        }

        internal virtual void DestroyNow() => destroyed = true;

        /// <summary>
        /// Does nothing, as there are no scene loads here; Unity moves the object's root into its
        /// DontDestroyOnLoad scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        /// <summary>
        /// Copies the whole hierarchy with its components; references into the original hierarchy are
        /// pointed at the copy, other references (assets) are shared. Other objects are copied alone.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var source = original is Component c ? c.gameObject : original as GameObject;
            if (source == null)
            {
                // Only a shallow member copy that keeps the name; Unity copies the serialized data
                // deeply and appends (Clone) to the name.
                var copy = (Object)original.MemberwiseClone();
                copy.NewIdentity();
                copy.marked = false;
                return (T)copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = Cloner.CopyTree(source, null, map);
            clone.name = source.name + "(Clone)";
            Cloner.CopyFields(map);
            if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            if (parent == null || parent.gameObject.inScene) clone.Register();
            return (T)map[original];
        }
    }

    internal static class Cloner
    {
        internal static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, false) { layer = source.layer, hideFlags = source.hideFlags };
            copy.activeSelf = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            var t = copy.transform;
            t.parentTransform = parent;
            parent?.children.Add(t);
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            foreach (var component in source.components.Skip(1))
            {
                var added = (Component)GameObject.Create(component.GetType());
                added.gameObject = copy;
                copy.components.Add(added);
                map[component] = added;
            }
            foreach (var child in source.transform.children) CopyTree(child.gameObject, t, map);
            return copy;
        }

        internal static void CopyFields(Dictionary<object, object> map)
        {
            foreach (var (from, to) in map.ToList())
            {
                if (from is not Component || from is Transform) continue;
                // Copies every field not marked NonSerialized, private ones too, while Unity
                // copies only public or SerializeField fields and leaves the rest at their initial
                // values.
                for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsNotSerialized) field.SetValue(to, Remap(field.GetValue(from), map));
            }
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null or string: return value;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType()!, array.Length);
                    for (var i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                    return copy;
            }
            var type = value.GetType();
            if (type.IsValueType || type.IsSubclassOf(typeof(Delegate))) return value;
            if (type.IsGenericType && type.GetGenericTypeDefinition().Namespace == "Il2CppInterop.Runtime.InteropTypes.Arrays")
                return Activator.CreateInstance(type, Remap(type.GetField("items", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(value), map));
            if (value is System.Collections.IList list && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (System.Collections.IList)Activator.CreateInstance(type)!;
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            if (!type.IsSerializable) return value;
            var plain = Activator.CreateInstance(type, true)!;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(plain, Remap(field.GetValue(value), map));
            return plain;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal static readonly List<GameObject> Scene = new();
        internal bool activeSelf0 = true;
        internal bool inScene;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            if (register) Register();
        }

        /// <summary>Puts a hierarchy in the running scene, so its behaviours get frames.</summary>
        internal void Register()
        {
            foreach (var go in GetComponentsInChildren<Transform>(true).Select(t => t.gameObject)) { Scene.Add(go); go.inScene = true; }
            // Awake goes to every component at once, even on inactive objects; Unity calls Awake
            // only when an object is first active in the hierarchy.
            foreach (var component in GetComponentsInChildren<Component>(true)) component.Send("Awake");
            foreach (var b in GetComponentsInChildren<Behaviour>(true)) b.Activate();
        }

        public Transform transform => (Transform)components[0];

        /// <summary>The first active object of the running scene with that name, or null.</summary>
        public static GameObject Find(string name) => Scene.FirstOrDefault(go => go.name == name && go.activeInHierarchy && !go.marked);

        public GameObject gameObject => this;

        public int layer { get; set; }

        public bool activeSelf { get => activeSelf0; internal set => activeSelf0 = value; }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            var before = Behaviours();
            activeSelf = value;
            foreach (var b in before) b.Activate();
            foreach (var b in Behaviours().Except(before)) b.Activate();
        }

        private List<Behaviour> Behaviours() => GetComponentsInChildren<Behaviour>(true).Where(b => b.isActiveAndEnabled).ToList();

        internal static object Create(Type type)
        {
            var pointer = type.GetConstructor(new[] { typeof(IntPtr) });
            return pointer != null ? pointer.Invoke(new object[] { IntPtr.Zero }) : Activator.CreateInstance(type, true);
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Create(type);
            component.gameObject = this;
            components.Add(component);
            if (inScene) component.Send("Awake");
            if (component is Behaviour b) b.Activate();
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Components marked for destruction are skipped at once, whereas Unity returns them until
        /// the end of the frame.
        /// </summary>
        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault(c => !((Object)(object)c).marked);

        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive) where T : class
        {
            if (!includeInactive && !activeSelf) return;
            found.AddRange(components.OfType<T>().Where(c => !((Object)(object)c).marked));
            foreach (var child in transform.children) child.gameObject.Collect(found, includeInactive);
        }

        /// <summary>
        /// Inactive objects are searched too; Unity's form without an argument skips components on
        /// inactive objects.
        /// </summary>
        public T GetComponentInParent<T>() where T : class
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is { } found) return found;
            return null;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (var b in Behaviours()) b.Send("OnDisable");
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyNow();
            foreach (var component in components) { component.Send("OnDestroy"); component.destroyed = true; }
            transform.parent?.children.Remove(transform);
            Scene.Remove(this);
            destroyed = true;
        }
    }

    public class Component : Object
    {
        public Component() { }

        public Component(IntPtr pointer) : base(pointer) { }

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class => gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() where T : class => gameObject.GetComponentInParent<T>();

        /// <summary>Calls a message method (any visibility) declared on this type or a base type.</summary>
        internal void Send(string message)
        {
            for (var type = GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (method == null) continue;
                // An exception from the method comes out wrapped in TargetInvocationException and
                // stops the rest of the frame, where Unity logs it and goes on with other scripts.
                method.Invoke(this, null);
                return;
            }
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Behaviour { isActiveAndEnabled: true }) Send("OnDisable");
            Send("OnDestroy");
            gameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        [NonSerialized] private bool activated;

        public Behaviour() { }

        public Behaviour(IntPtr pointer) : base(pointer) { }

        public bool enabled
        {
            get => isEnabled;
            set { if (isEnabled == value) return; isEnabled = value; Activate(); }
        }

        public bool isActiveAndEnabled => isEnabled && gameObject != null && gameObject.inScene && gameObject.activeInHierarchy && !destroyed;

        /// <summary>Calls OnEnable or OnDisable when the behaviour's live state changed.</summary>
        internal void Activate()
        {
            if (activated == isActiveAndEnabled) return;
            activated = !activated;
            Send(activated ? "OnEnable" : "OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public MonoBehaviour() { }

        public MonoBehaviour(IntPtr pointer) : base(pointer) { }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Neither Awake nor OnEnable is called here, unlike Unity.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public sealed class Transform : Component, IEnumerable<Transform>
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new();

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        public Transform GetChild(int index) => children[index];

        public bool IsChildOf(Transform parent) => this == parent || parentTransform != null && parentTransform.IsChildOf(parent);

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var (position0, rotation0, scale0) = (position, rotation, lossyScale);
            var wasActive = gameObject.GetComponentsInChildren<Behaviour>(true).Where(b => b.isActiveAndEnabled).ToList();
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                rotation = rotation0;
                var s = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(scale0.x / s.x, scale0.y / s.y, scale0.z / s.z);
                position = position0;
            }
            foreach (var b in gameObject.GetComponentsInChildren<Behaviour>(true).Union(wasActive)) b.Activate();
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 point)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            var v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        /// <summary>The descendant at a slash-separated path of child names, or null.</summary>
        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        /// <summary>
        /// Walks a copy of the child list, so children may be reparented during the loop; Unity's
        /// enumerator reads the live list by index.
        /// </summary>
        public IEnumerator<Transform> GetEnumerator() => children.ToList().GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class Time
    {
        public static int frameCount { get; private set; }

        public static float time { get; private set; }

        /// <summary>
        /// Moves only with Engine.Frame, in step with time; Unity reads a real clock here.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }

        internal static void Advance(float seconds)
        {
            frameCount++;
            time += seconds;
            realtimeSinceStartup += seconds;
        }
    }

    public static class Application
    {
        /// <summary>
        /// Always true; Unity reports whether the player window has focus.
        /// </summary>
        public static bool isFocused => true;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> pressed = new();

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        /// <summary>Host's part: the key is down during the next frame only.</summary>
        public static void Press(KeyCode key) => pressed.Add(key);

        internal static void Release() => pressed.Clear();
    }

    /// <summary>The engine's player loop: one call runs one frame.</summary>
    public static class Engine
    {
        public static void Frame(float seconds = 0.1f)
        {
            Time.Advance(seconds);
            // Only MonoBehaviours get Update and LateUpdate, in scene order; Start is never sent,
            // where Unity calls it before a behaviour's first Update.
            Call("Update");
            Call("LateUpdate");
            Input.Release();
            var doomed = Object.Doomed.ToList();
            Object.Doomed.Clear();
            foreach (var obj in doomed) obj.DestroyNow();
        }

        private static void Call(string message)
        {
            foreach (var go in GameObject.Scene.ToList())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
                        if (b.isActiveAndEnabled) b.Send(message);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
    }
}

namespace TMPro
{
    public sealed class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text { get; set; }
    }
}

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        internal Vector3(Num.Vector3 v) : this(v.X, v.Y, v.Z) { }

        internal Num.Vector3 N => new(x, y, z);

        public static Vector3 zero => new(0, 0, 0);

        public static Vector3 one => new(1, 1, 1);

        public static Vector3 up => new(0, 1, 0);

        public static Vector3 forward => new(0, 0, 1);

        public float sqrMagnitude => N.LengthSquared();

        public float magnitude => N.Length();

        public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);

        public static Vector3 Min(Vector3 a, Vector3 b) => new(Num.Vector3.Min(a.N, b.N));

        public static Vector3 Max(Vector3 a, Vector3 b) => new(Num.Vector3.Max(a.N, b.N));

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.N + b.N);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.N - b.N);

        public static Vector3 operator -(Vector3 a) => new(-a.N);

        public static Vector3 operator *(Vector3 a, float d) => new(a.N * d);

        public static Vector3 operator *(float d, Vector3 a) => new(a.N * d);

        public static Vector3 operator /(Vector3 a, float d) => new(a.N / d);

        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;

        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object other) => other is Vector3 v && this == v;

        public override int GetHashCode() => N.GetHashCode();

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        internal Quaternion(Num.Quaternion q) : this(q.X, q.Y, q.Z, q.W) { }

        internal Num.Quaternion N => new(x, y, z, w);

        public static Quaternion identity => new(0, 0, 0, 1);

        /// <summary>Unity's order: z about forward, then x about right, then y about up.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            static Num.Quaternion Axis(Num.Vector3 axis, float degrees) => Num.Quaternion.CreateFromAxisAngle(axis, degrees * MathF.PI / 180f);
            return new(Axis(Num.Vector3.UnitY, y) * Axis(Num.Vector3.UnitX, x) * Axis(Num.Vector3.UnitZ, z));
        }

        public static Quaternion Inverse(Quaternion q) => new(Num.Quaternion.Inverse(q.N));

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.N * b.N);

        public static Vector3 operator *(Quaternion q, Vector3 v) => new(Num.Vector3.Transform(v.N, q.N));

        /// <summary>
        /// Abs makes a quaternion equal to its negation; Unity compares the plain dot product, so q
        /// and -q differ there.
        /// </summary>
        public static bool operator ==(Quaternion a, Quaternion b) => MathF.Abs(Num.Quaternion.Dot(a.N, b.N)) > 1f - 1e-6f;

        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        public override bool Equals(object other) => other is Quaternion q && this == q;

        public override int GetHashCode() => N.GetHashCode();

        public override string ToString() => $"({x:F3}, {y:F3}, {z:F3}, {w:F3})";
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct Bounds
    {
        public Vector3 center, extents;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }

        public Vector3 min => center - extents;

        public Vector3 max => center + extents;

        public void Encapsulate(Vector3 point)
        {
            var lo = Vector3.Min(min, point);
            var hi = Vector3.Max(max, point);
            center = (lo + hi) * 0.5f;
            extents = (hi - lo) * 0.5f;
        }

        public override string ToString() => $"Center: {center}, Extents: {extents}";
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static float Max(float a, float b) => MathF.Max(a, b);

        /// <summary>
        /// With no values LINQ throws InvalidOperationException; Unity returns 0. The same holds
        /// for Min below.
        /// </summary>
        public static float Max(params float[] values) => values.Max();

        public static float Min(float a, float b) => MathF.Min(a, b);

        public static float Min(params float[] values) => values.Min();
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4
    }

    public sealed class Mesh : Object
    {
        public Bounds bounds { get; set; }

        public int vertexCount { get; set; }
    }

    public sealed class Shader : Object
    {
        internal static readonly Dictionary<string, Shader> Known = new();

        /// <summary>
        /// Judged by the name alone; Unity asks whether the graphics device can run the shader.
        /// </summary>
        public bool isSupported => !name.Contains("InternalErrorShader");

        internal static Shader Named(string name)
        {
            if (!Known.TryGetValue(name, out var shader)) Known[name] = shader = new Shader { name = name };
            return shader;
        }

        /// <summary>A shader that some loaded material uses, or null.</summary>
        public static Shader Find(string name) => Known.GetValueOrDefault(name);
    }

    public sealed class Material : Object
    {
        internal readonly HashSet<string> declared = new();
        internal readonly Dictionary<string, object> values = new();

        internal Material() { }

        /// <summary>
        /// One pass whatever the shader; Unity counts the shader's passes.
        /// </summary>
        public Material(Shader shader) { this.shader = shader; passCount = 1; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            passCount = source.passCount;
            renderQueue = source.renderQueue;
            declared.UnionWith(source.declared);
            foreach (var (key, value) in source.values) values[key] = value;
        }

        public Shader shader { get; set; }

        public int passCount { get; internal set; }

        public int renderQueue { get; set; } = 2000;

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        /// <summary>
        /// Only properties listed in the bundle count, so a material made from a shader has none
        /// and SetFloat or SetColor never adds one; Unity asks the shader.
        /// </summary>
        public bool HasProperty(string property) => declared.Contains(property);

        public void SetFloat(string property, float value) => values[property] = value;

        public float GetFloat(string property) => values.GetValueOrDefault(property) is float f ? f : 0f;

        public void SetColor(string property, Color value) => values[property] = value;

        public Color GetColor(string property) => values.GetValueOrDefault(property) is Color c ? c : default;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public bool forceRenderingOff { get; set; }

        public Il2CppInterop.Runtime.InteropTypes.Arrays.Il2CppReferenceArray<Material> sharedMaterials { get; set; } = Array.Empty<Material>();

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set => sharedMaterials = new[] { value };
        }

        internal virtual Mesh DrawnMesh => GetComponent<MeshFilter>()?.sharedMesh;

        /// <summary>The world box of the mesh's bounds.</summary>
        public Bounds bounds
        {
            get
            {
                var mesh = DrawnMesh;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                var local = mesh.bounds;
                var box = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
                for (var i = 1; i < 8; i++)
                    box.Encapsulate(transform.TransformPoint(local.center + Vector3.Scale(local.extents,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return box;
            }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        public Il2CppInterop.Runtime.InteropTypes.Arrays.Il2CppReferenceArray<Transform> bones { get; set; } = Array.Empty<Transform>();

        public Transform rootBone { get; set; }

        public bool updateWhenOffscreen { get; set; }

        internal override Mesh DrawnMesh => sharedMesh;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> overrides = new();

        public AnimatorOverrideController() { }

        public AnimatorOverrideController(RuntimeAnimatorController controller) => runtimeAnimatorController = controller;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>The clip played in place of the controller's clip of that name.</summary>
        public AnimationClip this[string name]
        {
            get => overrides.GetValueOrDefault(name) ?? runtimeAnimatorController?.animationClips.FirstOrDefault(c => c.name == name);
            set => overrides[name] = value;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public Il2CppInterop.Runtime.InteropTypes.Arrays.Il2CppReferenceArray<AnimationClip> animationClips { get; set; } = Array.Empty<AnimationClip>();
    }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public sealed class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimatorCullingMode cullingMode { get; set; }

        /// <summary>The clip of the state last played: a state plays the controller's clip of its name.</summary>
        public AnimationClip playing { get; private set; }

        /// <summary>
        /// Only records the clip; nothing moves until SampleAnimation is called, while Unity's
        /// Animator poses the object every frame.
        /// </summary>
        public void Play(string state) => playing = runtimeAnimatorController is AnimatorOverrideController o ? o[state]
            : runtimeAnimatorController?.animationClips.FirstOrDefault(c => c.name == state);
    }

    /// <summary>A pose: local position, rotation and scale per child path; sampling applies it.</summary>
    public sealed class AnimationClip : Object
    {
        [Serializable]
        public sealed class Key
        {
            public string path;
            public float[] position, rotation, scale;
        }

        public float length { get; set; } = 1f;

        public Key[] keys = Array.Empty<Key>();

        /// <summary>
        /// time is ignored, each key being one pose; Unity evaluates the clip's curves at that
        /// time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time)
        {
            foreach (var key in keys)
            {
                var t = key.path.Length == 0 ? go.transform : go.transform.Find(key.path);
                if (t == null) continue;
                if (key.position != null) t.localPosition = new Vector3(key.position[0], key.position[1], key.position[2]);
                if (key.rotation != null) t.localRotation = Quaternion.Euler(key.rotation[0], key.rotation[1], key.rotation[2]);
                if (key.scale != null) t.localScale = new Vector3(key.scale[0], key.scale[1], key.scale[2]);
            }
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class TextAsset : Object
    {
        public byte[] bytes { get; internal set; } = Array.Empty<byte>();

        public string text => System.Text.Encoding.UTF8.GetString(bytes);
    }
}

namespace UnityEngine
{
    /// <summary>
    /// The stand-in's bundle format: a JSON document {"assets": {"path": {"type": "...", ...}}}. A
    /// GameObject is a node {name, active, layer, position, rotation (Euler), scale, components:
    /// [{type, member: value}], children}; a Material is {shader, passes, properties: {name: number or
    /// [r,g,b,a]}}; a TextAsset is {text} or {file} (beside the bundle); any other type sets its members
    /// by name. A member value "@path" names an asset of the same bundle, "#a/b" an object of the same
    /// prefab by child path ("#" its root).
    /// </summary>
    public sealed class AssetBundle : Object
    {
        private static readonly Dictionary<string, Type> Types = typeof(Object).Assembly.GetTypes()
            .Where(t => typeof(Object).IsAssignableFrom(t) || t.IsSerializable)
            .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.OrderBy(t => t.Namespace == "UnityEngine" ? 0 : 1).First());
        private readonly Dictionary<string, System.Text.Json.JsonElement> source = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Object> loaded = new(StringComparer.OrdinalIgnoreCase);
        private string folder;

        /// <summary>
        /// A bundle can be loaded any number of times; Unity refuses a bundle that is already
        /// loaded and returns null.
        /// </summary>
        public static AssetBundle LoadFromFile(string path) =>
            System.IO.File.Exists(path) ? Parse(System.IO.File.ReadAllBytes(path), System.IO.Path.GetDirectoryName(path)) : null;

        public static AssetBundle LoadFromMemory(Il2CppInterop.Runtime.InteropTypes.Arrays.Il2CppStructArray<byte> binary) => Parse(binary, null);

        private static AssetBundle Parse(byte[] bytes, string folder)
        {
            try
            {
                var bundle = new AssetBundle { folder = folder };
                using var document = System.Text.Json.JsonDocument.Parse(bytes);
                foreach (var asset in document.RootElement.GetProperty("assets").EnumerateObject())
                    bundle.source[asset.Name] = asset.Value.Clone();
                return bundle;
            }
            catch (System.Text.Json.JsonException)
            {
                // Only malformed JSON gives null; a document without an assets member throws,
                // where Unity returns null for data it cannot read.
                return null;
            }
        }

        public string[] GetAllAssetNames() => source.Keys.Select(k => k.ToLowerInvariant()).ToArray();

        public T LoadAsset<T>(string name) where T : Object
        {
            var path = source.ContainsKey(name) ? name
                : source.Keys.FirstOrDefault(k => System.IO.Path.GetFileNameWithoutExtension(k).Equals(name, StringComparison.OrdinalIgnoreCase));
            return path == null ? null : Load(path) as T;
        }

        public T[] LoadAllAssets<T>() where T : Object => source.Keys.Select(Load).OfType<T>().ToArray();

        private Object Load(string path)
        {
            if (loaded.TryGetValue(path, out var asset)) return asset;
            var json = source[path];
            var type = Types[json.GetProperty("type").GetString()!];
            var name = System.IO.Path.GetFileNameWithoutExtension(path);
            asset = type == typeof(GameObject) ? Node(json, null, new List<(Component, System.Text.Json.JsonElement)>()) : Make(type, json, null);
            if (asset is GameObject) asset.name = json.TryGetProperty("name", out var n) ? n.GetString() : name;
            else if (!json.TryGetProperty("name", out _)) asset.name = name;
            loaded[path] = asset;
            return asset;
        }

        private GameObject Node(System.Text.Json.JsonElement json, Transform parent, List<(Component, System.Text.Json.JsonElement)> pending)
        {
            var go = new GameObject(json.TryGetProperty("name", out var n) ? n.GetString() : "", false);
            var t = go.transform;
            t.parentTransform = parent;
            parent?.children.Add(t);
            foreach (var member in json.EnumerateObject())
            {
                switch (member.Name)
                {
                    case "active": go.activeSelf = member.Value.GetBoolean(); break;
                    case "layer": go.layer = member.Value.GetInt32(); break;
                    case "position": t.localPosition = (Vector3)Value(typeof(Vector3), member.Value, null); break;
                    case "rotation": t.localRotation = (Quaternion)Value(typeof(Quaternion), member.Value, null); break;
                    case "scale": t.localScale = (Vector3)Value(typeof(Vector3), member.Value, null); break;
                    case "components":
                        foreach (var c in member.Value.EnumerateArray())
                        {
                            var component = (Component)GameObject.Create(Types[c.GetProperty("type").GetString()!]);
                            component.gameObject = go;
                            go.components.Add(component);
                            pending.Add((component, c));
                        }
                        break;
                    case "children":
                        foreach (var child in member.Value.EnumerateArray()) Node(child, t, pending);
                        break;
                }
            }
            if (parent == null)
                foreach (var (component, c) in pending) Fill(component, c, t);
            return go;
        }

        private Object Make(Type type, System.Text.Json.JsonElement json, Transform root)
        {
            if (type == typeof(TextAsset))
            {
                var bytes = json.TryGetProperty("file", out var file)
                    ? System.IO.File.ReadAllBytes(System.IO.Path.Combine(folder, file.GetString()!))
                    : System.Text.Encoding.UTF8.GetBytes(json.GetProperty("text").GetString()!);
                return new TextAsset { bytes = bytes };
            }
            if (type != typeof(Material)) return (Object)Fill(GameObject.Create(type), json, root);
            var material = new Material { shader = Shader.Named(json.GetProperty("shader").GetString()!), passCount = 1 };
            if (json.TryGetProperty("passes", out var passes)) material.passCount = passes.GetInt32();
            if (json.TryGetProperty("properties", out var properties))
                foreach (var p in properties.EnumerateObject())
                {
                    material.declared.Add(p.Name);
                    material.values[p.Name] = p.Value.ValueKind == System.Text.Json.JsonValueKind.Array
                        ? Value(typeof(Color), p.Value, null) : p.Value.GetSingle();
                }
            if (json.TryGetProperty("name", out var name)) material.name = name.GetString();
            return material;
        }

        private object Fill(object target, System.Text.Json.JsonElement json, Transform root)
        {
            foreach (var member in json.EnumerateObject())
            {
                if (member.Name == "type") continue;
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                MemberInfo info = null;
                for (var type = target.GetType(); info == null && type != null; type = type.BaseType)
                    info = (MemberInfo)type.GetField(member.Name, all | BindingFlags.DeclaredOnly) ?? type.GetProperty(member.Name, all | BindingFlags.DeclaredOnly);
                if (info is FieldInfo field) field.SetValue(target, Value(field.FieldType, member.Value, root));
                else if (info is PropertyInfo property) property.SetValue(target, Value(property.PropertyType, member.Value, root));
                else throw new System.IO.InvalidDataException($"{target.GetType().Name} has no member {member.Name}");
            }
            return target;
        }

        private object Value(Type type, System.Text.Json.JsonElement json, Transform root)
        {
            float F(int i) => json[i].GetSingle();
            if (json.ValueKind == System.Text.Json.JsonValueKind.Null) return null;
            if (type == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
            if (type == typeof(Quaternion)) return Quaternion.Euler(F(0), F(1), F(2));
            if (type == typeof(Color)) return new Color(F(0), F(1), F(2), json.GetArrayLength() > 3 ? F(3) : 1f);
            if (type == typeof(Bounds)) return new Bounds(new Vector3(F(0), F(1), F(2)), new Vector3(F(3), F(4), F(5)));
            if (type.IsEnum && json.ValueKind == System.Text.Json.JsonValueKind.String) return Enum.Parse(type, json.GetString()!);
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (json.ValueKind == System.Text.Json.JsonValueKind.Object)
                    return Make(json.TryGetProperty("type", out var t) ? Types[t.GetString()!] : type, json, root);
                var text = json.GetString()!;
                if (text.StartsWith('@')) return Load(text[1..]);
                var found = text.Length == 1 ? root : root.Find(text[1..]);
                if (found == null) throw new System.IO.InvalidDataException("No object at " + text);
                return type == typeof(GameObject) ? found.gameObject : type == typeof(Transform) ? found : found.gameObject.components.First(type.IsInstanceOfType);
            }
            if (json.ValueKind == System.Text.Json.JsonValueKind.Array)
            {
                var element = type.IsArray ? type.GetElementType()! : type.GetGenericArguments()[0];
                var array = Array.CreateInstance(element, json.GetArrayLength());
                var i = 0;
                foreach (var item in json.EnumerateArray()) array.SetValue(Value(element, item, root), i++);
                return type.IsArray ? array : Activator.CreateInstance(type, array);
            }
            if (json.ValueKind == System.Text.Json.JsonValueKind.Object && type.IsClass && type != typeof(string))
                return Fill(Activator.CreateInstance(type, true)!, json, root);
            return System.Text.Json.JsonSerializer.Deserialize(json.GetRawText(), type);
        }
    }
}
