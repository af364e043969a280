// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Transform and
// MonoBehaviour, the plain object tree that the player's scenes are built of.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    /// <summary>
    /// Components hang off GameObjects with the Transform first, and trees are walked for
    /// activation, search and messages. The options are never read in this stub, unlike Unity,
    /// which logs an error for a missing receiver under RequireReceiver.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object {
        internal bool m_Destroyed;
        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b) {
            bool aNull = ReferenceEquals(a, null) || a.m_Destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_Destroyed;
            if (aNull || bNull) {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o == null); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_Destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent); }
        /// <summary>
        /// worldPositionStays is ignored in this stub, unlike Unity, which keeps the world position
        /// when it is true.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Engine.Clone(original, parent); }

        public static void Destroy(Object obj) { Engine.Destroy(obj, false); }
        public static void DestroyImmediate(Object obj) { Engine.Destroy(obj, true); }
        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            go.transform.root.gameObject.m_DontDestroy = true;
        }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object {
            return Engine.ActiveObjects().SelectMany(g => g.m_Components).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Asset;
        internal bool m_DontDestroy;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool register) {
            this.name = name;
            // Every new GameObject gets a RectTransform here, where Unity gives a plain Transform,
            // so a cast to RectTransform succeeds for any object.
            Transform t = new RectTransform();
            t.m_GameObject = this;
            m_Components.Add(t);
            if (register) {
                Engine.s_Roots.Add(this);
            }
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)m_Components[0]; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy {
            get {
                for (Transform t = transform; t != null; t = t.m_Parent) {
                    if (!t.gameObject.m_ActiveSelf) {
                        return false;
                    }
                }
                return !m_Asset && !m_Destroyed;
            }
        }

        public void SetActive(bool value) {
            if (value == m_ActiveSelf) {
                return;
            }
            if (value) {
                m_ActiveSelf = true;
                if (activeInHierarchy) {
                    Engine.Activate(this);
                }
            } else {
                bool was = activeInHierarchy;
                if (was) {
                    Engine.Deactivate(this);
                }
                m_ActiveSelf = false;
            }
        }

        public T GetComponent<T>() { return m_Components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return m_Components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            return Engine.Tree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.m_Components).OfType<T>().ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                if (GetComponent(r.m_Type) == null) {
                    AddComponent(r.m_Type);
                }
            }
            Component c = (Component)Activator.CreateInstance(type);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (activeInHierarchy && !Engine.s_Loading) {
                Engine.Awake(c);
            }
            return c;
        }

        public static GameObject Find(string name) {
            // Leading slashes are trimmed, so '/a/b' needs no root a here, while in Unity a
            // leading slash means the path starts at a root object.
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.ActiveObjects()) {
                if (go.name == path[path.Length - 1]) {
                    Transform t = go.transform;
                    int i = path.Length - 2;
                    while (i >= 0 && t.m_Parent != null && t.m_Parent.name == path[i]) {
                        t = t.m_Parent;
                        i--;
                    }
                    if (i < 0) {
                        return go;
                    }
                }
            }
            return null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
            foreach (Component c in m_Components.ToArray()) {
                Engine.Call(c, methodName, value);
            }
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
            foreach (GameObject go in Engine.Tree(this).Where(g => g.activeInHierarchy).ToArray()) {
                go.SendMessage(methodName, value, options);
            }
        }
    }

    public class Component : Object {
        internal GameObject m_GameObject;
        internal bool m_Awoken;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Transform : Component, IEnumerable {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>
        /// Position only adds the parents' local positions and ignores their rotation and scale,
        /// which Unity applies.
        /// </summary>
        public Vector3 position { get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; } set { localPosition = m_Parent == null ? value : value - m_Parent.position; } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 eulerAngles { get { return localEulerAngles; } set { localEulerAngles = value; } }
        public Transform parent { get { return m_Parent; } set { SetParent(value); } }
        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }
        public IEnumerator GetEnumerator() { return m_Children.ToList().GetEnumerator(); }
        public void Rotate(Vector3 eulers) { localEulerAngles += eulers; }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public Transform Find(string n) {
            Transform t = this;
            foreach (string part in n.Split('/')) {
                t = t?.m_Children.FirstOrDefault(c => c.name == part);
            }
            return t;
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        /// <summary>
        /// worldPositionStays is ignored and localPosition is kept, so the world position moves
        /// with the new parent. Unity keeps the world position when the flag is true, as it is for
        /// SetParent(p) and the parent setter.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays) {
            GameObject go = gameObject;
            bool wasActive = go.activeInHierarchy;
            if (m_Parent != null) {
                m_Parent.m_Children.Remove(this);
            } else {
                Engine.s_Roots.Remove(go);
            }
            m_Parent = p;
            if (p != null) {
                p.m_Children.Add(this);
                go.m_Asset = p.gameObject.m_Asset;
            } else if (!go.m_Asset) {
                Engine.s_Roots.Add(go);
            }
            // Only a change to active is handled; moving under an inactive parent triggers no
            // deactivation here, where Unity would call OnDisable.
            if (!wasActive && go.activeInHierarchy) {
                Engine.Activate(go);
            }
        }
    }

    public class Behaviour : Component {
        [SerializeField] private bool m_Enabled = true;
        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
        public bool enabled {
            get { return m_Enabled; }
            set {
                if (value == m_Enabled) {
                    return;
                }
                m_Enabled = value;
                if (m_Awoken && gameObject.activeInHierarchy) {
                    Engine.Call(this, value ? "OnEnable" : "OnDisable", null);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour {
        internal bool m_Started;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string methodName, object value = null) { return StartCoroutine((IEnumerator)Engine.Call(this, methodName, value)); }

        public void Invoke(string methodName, float time) { Engine.s_Invokes.Add(new Engine.Invocation { m_Owner = this, m_Method = methodName, m_Time = Time.time + time }); }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { internal Type m_Type; public RequireComponent(Type type) { m_Type = type; } }
    /// <summary>
    /// This attribute has no effect in this stub because AddComponent never reads it, unlike Unity,
    /// which refuses a second component of such a type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
}
