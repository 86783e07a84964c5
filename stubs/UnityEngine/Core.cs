// Stand-in for the Unity engine (UnityEngine.CoreModule): game objects, components, the transform
// hierarchy, Instantiate and Destroy, and a frame loop that the stand-in host drives. Not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        private static int s_nextId;
        internal bool m_destroyed;
        private readonly int m_id = ++s_nextId;
        public virtual string name { get; set; } = "";

        /// <summary>The engine's null test: a destroyed object compares equal to null.</summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;
        public static bool operator ==(Object a, Object b) => !a || !b ? !a && !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => m_id;
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Engine.Clone(original, parent, null, null, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Engine.Clone(original, null, position, rotation);

        /// <summary>Destroyed at the end of the frame, as the engine does.</summary>
        public static void Destroy(Object obj) { if (obj) Engine.PendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        internal virtual void OnDestroyed() { }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken, m_started;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
        internal override void OnDestroyed()
        {
            if (m_gameObject != null) m_gameObject.m_components.Remove(this);
            if (m_awoken) Engine.Call(this, "OnDestroy");
        }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;
        /// <summary>
        /// Changing enabled here calls neither OnEnable nor OnDisable, and the frame loop never
        /// sends those messages. Unity sends OnEnable after Awake and on each enable, and OnDisable
        /// on each disable.
        /// </summary>
        public bool enabled { get => m_enabled; set => m_enabled = value; }
    }

    public class MonoBehaviour : Behaviour { }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        /// <summary>An asset (a loaded prefab or bundle content) is outside the world: it never wakes or updates.</summary>
        internal bool m_isAsset;
        public int layer;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            m_transform = (Transform)AttachNew(typeof(Transform));
            Engine.All.Add(this);
        }

        public Transform transform => m_transform;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy);
        internal bool IsLive => activeInHierarchy && !m_transform.root.gameObject.m_isAsset && !m_destroyed;

        public void SetActive(bool value)
        {
            m_activeSelf = value;
            if (value) Engine.Wake(this);
        }

        internal Component AttachNew(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.m_gameObject = this;
            m_components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// RequireComponent attributes are ignored here, so the components a type requires are not
        /// added with it, as Unity would add them.
        /// </summary>
        public Component AddComponent(Type type)
        {
            // Graphic components of UnityEngine.UI lay themselves out in a RectTransform.
            if (type.Namespace == "UnityEngine.UI" && !(m_transform is RectTransform)) Engine.UseRectTransform(this);
            Component component = AttachNew(type);
            if (IsLive) Engine.Wake(this);
            return component;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => m_components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.m_components.OfType<T>());
            foreach (Transform child in go.m_transform.m_children.ToArray()) Collect(child.gameObject, includeInactive, found);
        }

        /// <summary>
        /// This walk also searches components on inactive objects. Unity's GetComponentInParent
        /// skips inactive objects unless asked to include them.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>
        /// Every primitive gets a BoxCollider and an empty mesh in this stub. Unity gives each
        /// primitive a real mesh and a collider that matches its shape.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            go.AddComponent<BoxCollider>();
            return go;
        }

        internal override void OnDestroyed()
        {
            foreach (Transform child in m_transform.m_children.ToArray()) Engine.DestroyNow(child.gameObject);
            foreach (Component component in m_components.ToArray()) Engine.DestroyNow(component);
            m_transform.SetParent(null, false);
            Engine.All.Remove(this);
        }
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root => m_parent == null ? this : m_parent.root;
        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 position = this.position;
            Quaternion rotation = this.rotation;
            m_parent?.m_children.Remove(this);
            m_parent = newParent;
            newParent?.m_children.Add(this);
            // Only position and rotation are restored when worldPositionStays is set, and
            // localScale stays as it was. Unity also adjusts localScale so that the world scale
            // stays the same.
            if (worldPositionStays) { this.position = position; this.rotation = rotation; }
            if (newParent != null && gameObject.IsLive) Engine.Wake(gameObject);
        }

        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.TransformPoint(localPosition);
            set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
            set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return m_parent == null ? inParent : m_parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = m_parent == null ? point : m_parent.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(unrotated.x / localScale.x, unrotated.y / localScale.y, unrotated.z / localScale.z);
        }

        public void LookAt(Vector3 target) => rotation = Quaternion.LookRotation(target - position);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, pivot, anchoredPosition, sizeDelta;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
    }

    /// <summary>
    /// The stand-in's player loop, driven by the host: Awake on waking, then Start, Update, LateUpdate
    /// and OnGUI each frame for every live behaviour, and deferred destruction at the end of the frame.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.unscaledDeltaTime = deltaTime;
            Time.time += deltaTime;
            // Each message reaches each behaviour once a frame. Unity sends OnGUI once per GUI
            // event, so usually more than once a frame, and it also sends FixedUpdate, which this
            // loop never sends.
            foreach (string message in new[] { "Update", "LateUpdate", "OnGUI" })
            {
                foreach (MonoBehaviour behaviour in LiveBehaviours())
                {
                    if (!behaviour || !behaviour.enabled || !behaviour.gameObject.IsLive) continue;
                    if (!behaviour.m_started) { behaviour.m_started = true; Call(behaviour, "Start"); }
                    if (message == "OnGUI") GUI.BeginFrame();
                    Call(behaviour, message);
                }
            }
            foreach (Object obj in PendingDestroy.ToArray()) DestroyNow(obj);
            PendingDestroy.Clear();
            Input.EndFrame();
            FrameEnded?.Invoke();
        }

        /// <summary>Raised after each frame, for input that lasts one frame.</summary>
        public static event Action FrameEnded;

        private static List<MonoBehaviour> LiveBehaviours() =>
            All.Where(go => go.IsLive).SelectMany(go => go.m_components.OfType<MonoBehaviour>()).ToList();

        internal static void Call(Component target, string method)
        {
            MethodInfo info = null;
            for (Type type = target.GetType(); type != null && info == null; type = type.BaseType)
                info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            // A Start written as a coroutine returning IEnumerator is invoked, but its enumerator
            // is dropped, so its body never runs. Unity runs such a Start as a coroutine.
            try { info?.Invoke(target, null); }
            catch (TargetInvocationException exception) { Debug.LogError(target.GetType().Name + "." + method + ": " + exception.InnerException); }
        }

        /// <summary>Runs Awake once for every component of a live hierarchy that has not had it.</summary>
        internal static void Wake(GameObject go)
        {
            if (!go.IsLive) return;
            foreach (Component component in go.m_components.ToArray())
            {
                if (component.m_awoken) continue;
                component.m_awoken = true;
                Call(component, "Awake");
            }
            foreach (Transform child in go.transform.m_children.ToArray()) Wake(child.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            obj.m_destroyed = true;
            obj.OnDestroyed();
        }

        internal static void UseRectTransform(GameObject go)
        {
            Transform old = go.transform;
            var rect = new RectTransform { m_gameObject = go, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            go.m_components[go.m_components.IndexOf(old)] = rect;
            go.m_transform = rect;
            rect.m_parent = old.m_parent;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rect;
            foreach (Transform child in old.m_children) { child.m_parent = rect; rect.m_children.Add(child); }
        }

        /// <summary>Marks a root object as an asset: outside the world, so it never wakes or updates.</summary>
        public static void MakeAsset(GameObject go) => go.m_isAsset = true;

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays = true)
        {
            if (original is Mesh mesh) return mesh.Copy();
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map) if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            Transform t = copy.transform;
            if (parent != null) t.SetParent(parent, worldPositionStays);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            Wake(copy);
            return original is GameObject ? copy : map[original];
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { m_activeSelf = source.m_activeSelf, layer = source.layer };
            if (source.transform is RectTransform) UseRectTransform(copy);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.m_components)
                if (!(component is Transform)) map[component] = copy.AttachNew(component.GetType());
            foreach (Transform child in source.transform.m_children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.m_parent = copy.transform;
                copy.transform.m_children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>
        /// The engine's copy: engine components keep all their state; script components copy their
        /// public and [SerializeField] fields. References into the copied hierarchy point at the copy.
        /// </summary>
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Transform) return;
            for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engineType && !field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                    if (field.IsInitOnly || field.IsNotSerialized) continue;
                    field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }
        }

        /// <summary>
        /// Unity's serializer copies a plain serializable class field by field and recursively, so
        /// lists and arrays inside it are copied as well. The MemberwiseClone below copies only the
        /// outer object, so those inner lists and arrays stay shared between the original and the
        /// copy.
        /// </summary>
        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj && map.TryGetValue(obj, out Object mapped)) return mapped;
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (value is Array array && !(value is byte[]))
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                return copy;
            }
            // Plain serializable classes are copied by value, as the engine's serializer does.
            if (value != null && value.GetType().IsClass && value.GetType().IsSerializable && !(value is string) && !(value is Delegate))
                return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
            return value;
        }
    }
}
