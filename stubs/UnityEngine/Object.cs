// Stands in for the Unity engine's object model: Object, GameObject, Component, Transform, Behaviour and
// MonoBehaviour, with the scripts' messages (Awake, OnEnable, Start, Update...) found by name as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only one required type is kept, unlike Unity's attribute, which can also take two or
        /// three types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string _name = "";

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int GetInstanceID()
        {
            // This hash can repeat for different objects, unlike Unity's instance IDs, which are
            // unique among loaded objects.
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return GetInstanceID();
        }

        public override string ToString()
        {
            // The short type name is used, so a cube gives "Cube (GameObject)", unlike Unity,
            // which writes the full name with its namespace.
            return name + " (" + GetType().Name + ")";
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            GameObject copy = SceneCloner.Clone(source, parent);
            if (original is Component)
                return copy.GetComponent(original.GetType()) as T;
            return copy as T;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            // The copy goes under the original's parent, unlike Unity, where Instantiate without a
            // parent leaves the copy at the scene root.
            Transform parent = original is Component c ? c.transform.parent : (original as GameObject).transform.parent;
            return Instantiate(original, parent);
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            // The delay t is ignored and the object is only queued, unlike Unity, which destroys
            // it after t seconds.
            if (obj)
                PlayerLoop.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject go)
                go.DestroyNow();
            else if (obj is Component comp && comp)
                comp.gameObject.RemoveComponent(comp);
            else if (obj)
                obj.destroyed = true;
        }

        /// <summary>
        /// Does nothing, unlike Unity, which keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            // Only components are searched, so asking for GameObject finds nothing, unlike Unity,
            // which returns active GameObjects too.
            foreach (GameObject go in GameObject.all.ToArray())
                if (go && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c))
                            found.Add(c);
            return found.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        private bool _activeSelf = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            all.Add(this);
            // Every new object gets a RectTransform here, unlike Unity, where new GameObject gets
            // a plain Transform.
            AddComponentInternal(typeof(RectTransform));
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy { get { return !destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (value == _activeSelf || destroyed)
                return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (!wasActive && activeInHierarchy)
                Lifecycle.Activate(this);
            else if (wasActive && !activeInHierarchy)
                Lifecycle.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null)
                    AddComponent(req.m_Type0);
            Component c = AddComponentInternal(type);
            if (activeInHierarchy)
                Lifecycle.Activate(c);
            return c;
        }

        internal Component AddComponentInternal(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            Lifecycle.DestroyComponent(c);
            components.Remove(c);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        // The object itself is always searched; descendants that are inactive are skipped unless asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToArray())
                if (child && (includeInactive || child.gameObject.activeSelf))
                    CollectInChildren(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            // Inactive parents and the object itself are checked even when inactive, unlike Unity,
            // which skips inactive objects unless includeInactive is set.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    received |= Lifecycle.Call(mb, methodName);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal void DestroyNow()
        {
            if (destroyed)
                return;
            if (activeInHierarchy)
                Lifecycle.Deactivate(this);
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray())
                Lifecycle.DestroyComponent(c);
            transform.SetParent(null);
            destroyed = true;
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        [NonSerialized] private GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }

        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.SendMessage(methodName, options);
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] private Transform _parent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// A root object always reports 0 here, unlike Unity, which gives its place among the
        /// scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }

        public void SetParent(Transform newParent)
        {
            bool wasActive = gameObject.activeInHierarchy;
            if (_parent != null)
                _parent.children.Remove(this);
            _parent = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            if (!wasActive && gameObject.activeInHierarchy)
                Lifecycle.Activate(gameObject);
            else if (wasActive && !gameObject.activeInHierarchy)
                Lifecycle.Deactivate(gameObject);
        }

        public void SetSiblingIndex(int index)
        {
            // Root objects are left where they are here, unlike Unity, which reorders them among
            // the scene's roots.
            if (_parent == null)
                return;
            _parent.children.Remove(this);
            _parent.children.Insert(Math.Max(0, Math.Min(index, _parent.children.Count)), this);
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c && c.name == part);
                if (current == null)
                    return null;
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// The rect is built from sizeDelta alone and starts at (0, 0), unlike Unity, whose rect
        /// also depends on anchors and starts at minus the pivot times the size.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
    }

    public class Behaviour : Component
    {
        [NonSerialized] private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy && mb.awoken)
                    Lifecycle.SetEnabled(mb, value);
            }
        }

        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, onEnableCalled;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The coroutine starts even on an inactive object, unlike Unity, which refuses and
            // logs an error.
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            PlayerLoop.Step(co, null);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
                co.Stop();
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    // Calls the messages Unity sends to scripts, by name, and keeps their order.
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                if (found != null)
                    break;
            }
            return methods[(type, name)] = found;
        }

        internal static bool Call(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null)
                return false;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && name == "Start")
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static void Activate(GameObject go)
        {
            if (PlayerLoop.loading)
            {
                PlayerLoop.pendingActivation.Add(go);
                return;
            }
            foreach (Component c in go.components.ToArray())
                Activate(c);
            foreach (Transform child in go.transform.children.ToArray())
                if (child && child.gameObject.activeInHierarchy)
                    Activate(child.gameObject);
        }

        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.gameObject.activeInHierarchy)
                return;
            if (PlayerLoop.loading)
            {
                PlayerLoop.pendingActivation.Add(mb.gameObject);
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
                SetEnabled(mb, true);
        }

        internal static void SetEnabled(MonoBehaviour mb, bool value)
        {
            if (mb.onEnableCalled == value)
                return;
            mb.onEnableCalled = value;
            Call(mb, value ? "OnEnable" : "OnDisable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                if (child && child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    mb.StopAllCoroutines();
                    SetEnabled(mb, false);
                }
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.destroyed)
                return;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (mb.awoken)
                {
                    SetEnabled(mb, false);
                    Call(mb, "OnDestroy");
                }
            }
            c.destroyed = true;
        }
    }

    // Copies a hierarchy as Object.Instantiate does: serialized fields are copied and references to objects
    // inside the copied hierarchy are pointed at their copies; persistent event calls follow them too.
    internal static class SceneCloner
    {
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            bool wasLoading = PlayerLoop.loading;
            int pending = PlayerLoop.pendingActivation.Count;
            PlayerLoop.loading = true;
            GameObject copy = CloneTree(source, map, pairs);
            foreach (var (from, to) in pairs)
                CopyFields(from, to, map);
            copy.transform.SetParent(parent);
            PlayerLoop.pendingActivation.RemoveRange(pending, PlayerLoop.pendingActivation.Count - pending);
            PlayerLoop.loading = wasLoading;
            if (copy.activeInHierarchy)
                Lifecycle.Activate(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            // Each copy keeps its source's name, unlike Unity, which appends (Clone) to the name
            // of the top object.
            var copy = new GameObject(source.name);
            if (!source.activeSelf)
                copy.SetActive(false);
            map[source] = copy;
            for (int i = 0; i < source.components.Count; i++)
            {
                Component from = source.components[i];
                Component to = i == 0 ? copy.transform : copy.AddComponentInternal(from.GetType());
                if (from is Behaviour b)
                    ((Behaviour)to).enabled = b.enabled;
                map[from] = to;
                pairs.Add((from, to));
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map, pairs).transform.SetParent(copy.transform);
            return copy;
        }

        static bool IsEngineType(Type t)
        {
            return t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace.StartsWith("TMPro"));
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (IsEngineType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        yield return f;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                if (Copyable(f.FieldType))
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static bool Copyable(Type t)
        {
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)
                || t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Events.UnityEventBase e:
                    return e.CloneFor(map);
                case string _:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                        newList.Add(CopyValue(item, map));
                    return newList;
            }
            // Any struct is returned as it is, unlike Unity, which copies a custom struct only if
            // it is marked Serializable.
            if (value.GetType().IsValueType)
                return value;
            object copy = value.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(value.GetType(), true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
