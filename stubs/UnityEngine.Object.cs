// Stand-in for the Unity engine (UnityEngine): the object model — Object, GameObject, Component,
// Behaviour, MonoBehaviour and Transform. The engine cannot be had here; this keeps the same rules:
// a destroyed object compares equal to null, Instantiate copies a whole hierarchy, messages are
// found by name as Unity finds them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        int instanceId = nextId++;
        internal bool destroyed;
        string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID() { return instanceId; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public override bool Equals(object other) { return other is Object && this == (Object)other; }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        internal Object CloneRaw()
        {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = nextId++;
            copy.destroyed = false;
            return copy;
        }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, parent, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, null, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Instantiate(original, parent, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Instantiate(original, null, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent, position, rotation); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) EngineHost.ScheduleDestroy(obj, Time.time + t); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // The root of whatever hierarchy the target is in gets marked here; Unity acts only
            // when the target is on a root object, and otherwise warns and does nothing.
            if (go)
                go.transform.root.gameObject.keepOnLoad = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        internal bool isAsset;
        Transform transformValue;
        /// <summary>
        /// Any string is accepted here; in Unity, setting a tag that is not defined in the project
        /// throws.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            isAsset = EngineHost.buildingAssets > 0;
            bool rect = Array.IndexOf(types, typeof(RectTransform)) >= 0;
            transformValue = rect ? new RectTransform() : new Transform();
            transformValue.gameObjectValue = this;
            components.Add(transformValue);
            if (!isAsset)
                EngineHost.roots.Add(this);
            foreach (Type t in types)
                if (t != typeof(RectTransform) && t != typeof(Transform))
                    AddComponent(t);
        }

        // A bare object for the cloner, which fills in the transform and components.
        internal GameObject(GameObject source, Transform transform)
        {
            name = source.name;
            tag = source.tag;
            activeSelfValue = source.activeSelfValue;
            transformValue = transform;
            transform.gameObjectValue = this;
        }

        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset || !activeSelfValue)
                    return false;
                Transform p = transformValue.parentValue;
                return p == null || p.gameObjectValue.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
                return;
            activeSelfValue = value;
            EngineHost.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObjectValue = this;
            components.Add(c);
            EngineHost.Register(c);
            EngineHost.Refresh(this);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T)
                    found.Add((T)(object)c);
            return found.ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.isAsset)
                return;
            if (!includeInactive && !go.activeSelf)
                return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children)
                Collect(child.gameObjectValue, includeInactive, found);
        }

        /// <summary>
        /// A tag that is not defined just gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in EngineHost.AllSceneObjects())
                if (go.tag == tag && go.activeInHierarchy)
                    found.Add(go);
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectValue;

        public GameObject gameObject { get { return gameObjectValue; } }
        public Transform transform { get { return gameObjectValue.transform; } }
        public override string name
        {
            get { return gameObjectValue != null ? gameObjectValue.name : base.name; }
            set { if (gameObjectValue != null) gameObjectValue.name = value; else base.name = value; }
        }
        public string tag
        {
            get { return gameObjectValue.tag; }
            set { gameObjectValue.tag = value; }
        }
        public T GetComponent<T>() { return gameObjectValue.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObjectValue.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObjectValue.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectValue.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObjectValue.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectValue.GetComponentsInChildren<T>(includeInactive); }

        // Clears what the engine keeps per instance, for a copy made by Instantiate.
        internal virtual void ResetEngineState() { }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                    return;
                enabledValue = value;
                if (gameObjectValue != null)
                    EngineHost.Refresh(gameObjectValue);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour owner;
        internal object waitFor;
        internal int waitFrame;
        internal float waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakeSent, startSent, isLive;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        internal override void ResetEngineState()
        {
            awakeSent = startSent = isLive = false;
            coroutines = new List<Coroutine>();
        }

        /// <summary>
        /// Nothing checks whether the object is active; Unity logs an error and does not start a
        /// coroutine on an inactive GameObject.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(this, routine);
            coroutines.Add(co);
            EngineHost.coroutines.Add(co);
            EngineHost.Step(co);
            return co;
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines)
                co.done = true;
            coroutines.Clear();
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component, IEnumerable
    {
        internal GameObject GameObjectOf { get { return gameObjectValue; } }
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionValue = Vector3.zero;
        Quaternion localRotationValue = Quaternion.identity;
        Vector3 localScaleValue = Vector3.one;

        public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
        public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
        public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }
        public Vector3 localEulerAngles
        {
            get { return localRotationValue.eulerAngles; }
            set { localRotationValue = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
            set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
            set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }
        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }
        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, p);
            return parentValue == null ? local : parentValue.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentValue != null)
                p = parentValue.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotationValue) * (p - localPositionValue);
            return new Vector3(Div(v.x, localScaleValue.x), Div(v.y, localScaleValue.y), Div(v.z, localScaleValue.z));
        }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            if (relativeTo == Space.Self)
                localRotationValue = localRotationValue * Quaternion.Euler(eulers);
            else
                rotation = Quaternion.Euler(eulers) * rotation;
        }

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }
        public Transform root { get { return parentValue == null ? this : parentValue.root; } }
        public int childCount { get { return children.Count; } }
        /// <summary>
        /// An out-of-range index throws the list's ArgumentOutOfRangeException here; Unity throws
        /// its own "Transform child out of bounds" exception.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// This iterates over a copy of the child list, so children added or removed during a loop
        /// do not change it; Unity's enumerator reads children live by index.
        /// </summary>
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            GameObject go = gameObjectValue;
            if (parentValue != null)
                parentValue.children.Remove(this);
            else
                EngineHost.roots.Remove(go);
            parentValue = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                go.isAsset = newParent.gameObjectValue.isAsset;
            }
            else if (!go.isAsset)
                EngineHost.roots.Add(go);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScaleValue = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            EngineHost.Refresh(go);
        }

        // Names separated by '/' go down one level of direct children each; inactive ones count.
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (!child.destroyed && child.gameObjectValue.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        internal void CopyLocal(Transform source)
        {
            localPositionValue = source.localPositionValue;
            localRotationValue = source.localRotationValue;
            localScaleValue = source.localScaleValue;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 sizeDelta;
        /// <summary>
        /// With no anchors modelled, the size goes straight into sizeDelta; Unity subtracts the
        /// parent's size times the anchor spread, so the two agree only when the anchors on that
        /// axis coincide.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
                sizeDelta.x = size;
            else
                sizeDelta.y = size;
        }
    }

    // Instantiate: a copy of the whole hierarchy, with every reference inside it re-pointed to the copies.
    static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            // Other objects get a shallow field copy, so lists and other reference fields stay
            // shared with the original; Unity copies an object's serialized data, lists included.
            if (sourceRoot == null)
                return original.CloneRaw();
            Dictionary<object, Object> map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> copies = new List<Component>();
            EngineHost.buildingAssets++;
            GameObject root;
            try
            {
                root = Copy(sourceRoot, map, copies);
            }
            finally
            {
                EngineHost.buildingAssets--;
            }
            root.name = sourceRoot.name + "(Clone)";
            foreach (Component c in copies)
                Repoint(c, map);
            MarkLive(root);
            Transform t = root.transform;
            t.parentValue = null;
            EngineHost.roots.Add(root);
            if (parent != null)
                t.SetParent(parent, position.HasValue);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            foreach (Component c in copies)
                EngineHost.Register(c);
            EngineHost.Refresh(root);
            return map[original];
        }

        static void MarkLive(GameObject go)
        {
            go.isAsset = false;
            foreach (Transform child in go.transform.children)
                MarkLive(child.gameObject);
        }

        static GameObject Copy(GameObject source, Dictionary<object, Object> map, List<Component> copies)
        {
            Transform sourceTransform = source.transform;
            Transform t = (Transform)Activator.CreateInstance(sourceTransform.GetType());
            GameObject go = new GameObject(source, t);
            go.isAsset = true;
            map[source] = go;
            foreach (Component c in source.components)
            {
                Component copy;
                if (c == sourceTransform)
                {
                    copy = t;
                    t.CopyLocal(sourceTransform);
                    if (t is RectTransform)
                        ((RectTransform)t).sizeDelta = ((RectTransform)sourceTransform).sizeDelta;
                }
                else
                {
                    if (c.destroyed)
                        continue;
                    // Every field, private or not, is copied with its current value; Unity's
                    // Instantiate carries over only serialized fields, so non-serialized fields
                    // start from their initializers there.
                    copy = (Component)c.CloneRaw();
                    copy.gameObjectValue = go;
                    copy.ResetEngineState();
                    go.components.Add(copy);
                }
                map[c] = copy;
                copies.Add(copy);
            }
            foreach (Transform child in sourceTransform.children)
            {
                if (child.destroyed)
                    continue;
                GameObject childCopy = Copy(child.gameObject, map, copies);
                childCopy.transform.parentValue = t;
                t.children.Add(childCopy.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> fields;
            if (fieldCache.TryGetValue(type, out fields))
                return fields;
            fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsPrimitive && f.FieldType != typeof(string))
                        fields.Add(f);
            fieldCache[type] = fields;
            return fields;
        }

        static void Repoint(Component copy, Dictionary<object, Object> map)
        {
            if (copy is Transform)
                return;
            // Only Object references, UnityEvents, arrays and List<> fields are replaced; any
            // other reference-type field, such as a plain class or a dictionary, is still shared
            // with the original, where Unity deep-copies serializable classes.
            foreach (FieldInfo f in Fields(copy.GetType()))
            {
                object value = f.GetValue(copy);
                if (value == null)
                    continue;
                Object mapped;
                if (value is Object && map.TryGetValue(value, out mapped))
                    f.SetValue(copy, mapped);
                else if (value is Events.UnityEventBase)
                    f.SetValue(copy, ((Events.UnityEventBase)value).Copy());
                else if (value is Array && !f.FieldType.GetElementType().IsSubclassOf(typeof(Delegate)))
                {
                    Array copyArray = (Array)((Array)value).Clone();
                    for (int i = 0; i < copyArray.Length; i++)
                    {
                        object e = copyArray.GetValue(i);
                        if (e != null && map.TryGetValue(e, out mapped))
                            copyArray.SetValue(mapped, i);
                    }
                    f.SetValue(copy, copyArray);
                }
                else if (value is IList && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList copyList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object e in (IList)value)
                        copyList.Add(e != null && map.TryGetValue(e, out mapped) ? mapped : e);
                    f.SetValue(copy, copyList);
                }
            }
        }
    }
}
