// Stand-in for the UnityEngine game engine (a plain stand-in, not the engine): the objects,
// components and math types that the project's scripts call, and Engine.Frame, which runs one frame
// the way the engine's player loop does. No physics contact detection and no rendering: contacts
// are sent with GameObject.SendMessage, as the engine would send them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, null, null, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Engine.Instantiate(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Engine.Instantiate(original, position, rotation, parent);

        public static void Destroy(Object obj)
        {
            // A Component is queued here, but DestroyPending destroys only GameObjects, so the
            // component stays. Unity differs: it removes a destroyed component.
            if (obj) Engine.pendingDestroy.Add(obj);
        }

        /// <summary>
        /// This does nothing, and Engine.Reset destroys these objects too. In Unity such objects
        /// survive a scene load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T[] FindObjectsOfType<T>() where T : Component
            => Engine.objects.Where(g => g && g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        internal Object ShallowCopy() => (Object)MemberwiseClone();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool _activeSelf = true;
        public string tag = "Untagged";

        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
            foreach (Type t in types.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(t);
        }

        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            this.transform = transform;
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == _activeSelf) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (!was && activeInHierarchy) Engine.Activate(this);
        }

        internal void SetActiveQuiet(bool value) => _activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy && c is MonoBehaviour m) Engine.Wake(m);
            return c;
        }

        public T GetComponent<T>() => components.Where(c => c).OfType<T>().FirstOrDefault();
        public T GetComponentInParent<T>()
        {
            // Inactive ancestors are searched too. Unity's GetComponentInParent differs: by
            // default it skips inactive GameObjects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public bool CompareTag(string value) => tag == value;

        /// <summary>Calls the named method, with the value when it takes one, on every component.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                if (!c || !(c is MonoBehaviour)) continue;
                MethodInfo m = Engine.FindMessage(c.GetType(), methodName);
                // A name that no component has is skipped silently. Unity's SendMessage differs:
                // by default it logs an error when nothing receives the message.
                if (m == null) continue;
                Engine.Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string value) => gameObject.CompareTag(value);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled calls neither OnEnable nor OnDisable, as Unity would; Start and Update
        /// only skip a disabled behaviour.
        /// </summary>
        public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // On an inactive object the first Step ends the coroutine without running it, and
            // nothing is logged. Unity differs: it logs an error and does not start the coroutine.
            var co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (_parent == newParent) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            if (!wasActive && gameObject.activeInHierarchy) Engine.Activate(gameObject);
        }

        public Vector3 position
        {
            get => _parent != null ? _parent.TransformPoint(localPosition) : localPosition;
            set => localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => _parent != null ? _parent.rotation * localRotation : localRotation;
            set => localRotation = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return _parent != null ? _parent.TransformPoint(p) : p;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = _parent != null ? _parent.InverseTransformPoint(point) : point;
            p = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
        }

        public Vector3 InverseTransformVector(Vector3 vector) => InverseTransformPoint(vector) - InverseTransformPoint(Vector3.zero);

        private static float Div(float a, float b) => b == 0 ? 0 : a / b;
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
        /// <summary>Width and height on screen, around the position.</summary>
        public Vector2 sizeDelta = new Vector2(100, 100);

        /// <summary>
        /// Anchors, pivot, rotation and canvas scale play no part here; the box is centred on
        /// position. In Unity, sizeDelta is the size relative to the anchors, and the pivot places
        /// the rect.
        /// </summary>
        public bool Contains(Vector2 screenPoint)
        {
            Vector3 p = position;
            return Mathf.Abs(screenPoint.x - p.x) <= sizeDelta.x / 2 && Mathf.Abs(screenPoint.y - p.y) <= sizeDelta.y / 2;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour owner;
        private object _waitingOn;
        private float _waitLeft;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _stack.Push(routine);
        }

        internal bool Ready()
        {
            switch (_waitingOn)
            {
                case WaitForSeconds _: return (_waitLeft -= Time.deltaTime) <= 0;
                case AsyncOperation a: return a.isDone;
                // Any other value, including a yielded Coroutine, resumes next frame. Unity
                // differs: it waits for a nested Coroutine to finish.
                default: return true;
            }
        }

        internal void Step()
        {
            while (!done)
            {
                if (!owner || !owner.gameObject.activeInHierarchy) { done = true; return; }
                IEnumerator top = _stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) done = true;
                    continue;
                }
                if (top.Current is IEnumerator nested) { _stack.Push(nested); continue; }
                _waitingOn = top.Current;
                if (_waitingOn is WaitForSeconds w) _waitLeft = w.seconds;
                if (_waitingOn is AsyncOperation op && op.isDone) continue;
                return;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected set; }
    }

    /// <summary>
    /// The player loop. Frame runs one frame: Start before a behaviour's first Update, Update, the
    /// tweens, the coroutines, LateUpdate, then the destroys asked for during the frame.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            List<MonoBehaviour> live = Live();
            foreach (MonoBehaviour b in live)
                if (Running(b) && !b.started) { b.started = true; Call(b, "Start"); }
            // FixedUpdate is never called and no physics step runs, unlike Unity's player loop.
            foreach (MonoBehaviour b in live)
                if (Running(b)) Call(b, "Update");
            DG.Tweening.DOTween.Step(Time.deltaTime);
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.Ready()) co.Step();
            coroutines.RemoveAll(c => c.done);
            foreach (MonoBehaviour b in live)
                if (Running(b)) Call(b, "LateUpdate");
            Input.EndFrame();
            DestroyPending();
        }

        /// <summary>Runs frames of 1/60 s until the given seconds have passed.</summary>
        public static void Run(float seconds, float step = 1f / 60)
        {
            for (float t = 0; t < seconds - 1e-4f; t += step) Frame(step);
        }

        /// <summary>Destroys every object, tween and coroutine: an empty scene.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) DestroyTree(g, true);
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            DG.Tweening.DOTween.KillAll();
            Time.time = 0;
            Time.deltaTime = 0;
            Time.timeScale = 1;
            Input.Clear();
        }

        private static List<MonoBehaviour> Live()
            => objects.Where(g => g && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        private static bool Running(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (Messages.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return Messages[(type, name)] = found;
        }

        internal static void Call(MonoBehaviour b, string message)
        {
            MethodInfo m = FindMessage(b.GetType(), message);
            // A Start or Update that returns IEnumerator is invoked, but its enumerator is
            // dropped, so its body never runs. Unity differs: it runs an IEnumerator Start as a
            // coroutine.
            if (m != null && m.GetParameters().Length == 0) Invoke(b, m, null);
        }

        internal static void Invoke(object target, MethodInfo m, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Wake(MonoBehaviour m)
        {
            if (m.awoken) return;
            m.awoken = true;
            Call(m, "Awake");
        }

        /// <summary>
        /// Only Awake runs when an object becomes active in the hierarchy, and OnEnable and
        /// OnDisable are never called. Unity calls both.
        /// </summary>
        internal static void Activate(GameObject g)
        {
            foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToArray())
                if (g.activeInHierarchy) Wake(m);
            foreach (Transform child in g.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        private static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch)
                    if (o is GameObject g) DestroyTree(g, true);
            }
        }

        private static void DestroyTree(GameObject g, bool detach)
        {
            if (!g) return;
            foreach (Transform child in g.transform.children.ToArray()) DestroyTree(child.gameObject, false);
            // Neither OnDisable nor OnDestroy is called, as Unity would call them; the object's
            // coroutines end when next stepped.
            foreach (Component c in g.components) c.destroyed = true;
            if (detach) g.transform.parent?.children.Remove(g.transform);
            g.destroyed = true;
            objects.Remove(g);
        }

        /// <summary>
        /// Copies the original's GameObject with its components and children. References to objects
        /// inside the copy are pointed at their copies, [Serializable] nested objects are copied, and
        /// [NonSerialized] fields start empty, as the engine copies a prefab.
        /// </summary>
        internal static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            // A ScriptableObject original fails this cast with InvalidCastException. Unity
            // differs: it clones a ScriptableObject.
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<object, object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform))) Remap(c, map);
            copy.transform.SetParent(parent, false);
            // With no position given, the clone takes the original's world position even under a
            // new parent. Unity's Instantiate(original, parent) differs: it keeps the original's
            // local position relative to that parent.
            copy.transform.position = position ?? source.transform.position;
            copy.transform.rotation = rotation ?? source.transform.rotation;
            if (copy.activeInHierarchy) Activate(copy);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var transform = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            var copy = new GameObject(source.name, transform) { tag = source.tag };
            copy.SetActiveQuiet(source.activeSelf);
            CopyFields(source.transform, transform);
            map[source] = copy;
            map[source.transform] = transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                // Every field is copied, and Remap deep-copies any [Serializable] class value,
                // [NonSerialized] ones included. Unity differs: it resets private fields that lack
                // [SerializeField], where here non-serializable class references stay shared with
                // the original.
                var cc = (Component)c.ShallowCopy();
                cc.gameObject = copy;
                cc.destroyed = false;
                if (cc is MonoBehaviour m) m.awoken = m.started = false;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cg = CopyTree(child.gameObject, map);
                cg.transform.SetParent(transform, false);
            }
            return copy;
        }

        private static void CopyFields(Transform from, Transform to)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.Name != "_parent" && f.Name != "children") f.SetValue(to, f.GetValue(from));
        }

        private static void Remap(object target, Dictionary<object, object> map)
        {
            for (Type t = target.GetType(); t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(target, CopyValue(f.GetValue(target), map));
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out object mapped) ? mapped : o;
                case Array a:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < array.Length; i++) array.SetValue(CopyValue(array.GetValue(i), map), i);
                    return array;
            }
            Type type = value.GetType();
            if (type.IsClass && type.IsSerializable && !(value is string) && !(value is Delegate))
            {
                object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
                Remap(copy, map);
                return copy;
            }
            return value;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public static class Input
    {
        /// <summary>0: no touch; 1: the frame the finger goes down; 2: the frame it is lifted.</summary>
        private static int _phase;

        public static Vector3 mousePosition { get; private set; }
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Portrait;

        public static bool GetMouseButtonDown(int button) => button == 0 && _phase == 1;
        public static bool GetMouseButtonUp(int button) => button == 0 && _phase == 2;

        /// <summary>A touch at a screen position: down during the next frame, lifted in the one after.</summary>
        public static void Touch(Vector2 screenPosition)
        {
            mousePosition = screenPosition;
            _phase = 1;
        }

        internal static void EndFrame() => _phase = _phase == 1 ? 2 : 0;
        internal static void Clear() => _phase = 0;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public enum SystemLanguage { Unknown, English, French, German, Spanish, Italian, Portuguese, Dutch }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>The addresses that OpenURL was asked to open; nothing is opened.</summary>
        public static readonly List<string> openedURLs = new List<string>();

        public static SystemLanguage systemLanguage
            => Enum.TryParse(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "iv" ? "Unknown"
                : new CultureInfo(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName).EnglishName, out SystemLanguage l) ? l : SystemLanguage.Unknown;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) => openedURLs.Add(url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Log(exception.GetType().Name + ": " + exception.Message + " " + exception.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live in memory only and are lost when the process ends; only ints are supported.
        /// Unity differs: it stores PlayerPrefs on the device.
        /// </summary>
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() => Values.Clear();
        public static void Save() { }
    }

    public static class JsonUtility
    {
        private static readonly System.Text.Json.JsonSerializerOptions Options = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// Public fields and settable public properties are filled, and private [SerializeField]
        /// fields stay unset. Unity's JsonUtility differs: it fills serialized fields and no
        /// properties.
        /// </summary>
        public static T FromJson<T>(string json) => System.Text.Json.JsonSerializer.Deserialize<T>(json, Options);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public enum ForceMode2D { Force, Impulse }

    /// <summary>A body of mass 1.</summary>
    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        /// <summary>
        /// Nothing reads velocity: there is no gravity, no movement of the Transform and no
        /// collision, unlike Unity's 2D physics.
        /// </summary>
        public Vector2 velocity;

        /// <summary>An impulse changes the velocity; a kinematic or static body takes no force.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            // ForceMode2D.Force acts like an impulse here, adding the whole force at once. Unity
            // differs: it scales a Force by the time step and the mass.
            velocity += force;
        }
    }

    public class Collider2D : Behaviour { }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject => collider.gameObject;

        public Collision2D(Collider2D collider) { this.collider = collider; }
    }

    public enum ParticleSystemSimulationSpace { Local, World, Custom }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Particles are only what SetParticles stored; nothing is emitted, moved or aged, as
        /// Unity's particle system would do.
        /// </summary>
        private Particle[] _particles = new Particle[0];
        private ParticleSystemSimulationSpace _space;
        private Transform _customSpace;

        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }

            public ParticleSystemSimulationSpace simulationSpace { get => _system._space; set => _system._space = value; }
            public Transform customSimulationSpace { get => _system._customSpace; set => _system._customSpace = value; }
        }

        public MainModule main => new MainModule(this);
        public int particleCount => _particles.Length;

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, _particles.Length);
            Array.Copy(_particles, particles, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size) => _particles = particles.Take(size).ToArray();
    }
}
