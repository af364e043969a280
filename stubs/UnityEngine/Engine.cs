// Stand-in for the Unity engine's player loop: the messages found by name as Unity does, coroutines,
// Invoke, Instantiate, Destroy and scene loading. The player (stubs/Player) drives it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine {

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_Frame;
        internal float m_Until;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public static class Engine {
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool s_Loading;
        internal static string s_PendingScene;
        internal static SceneManagement.Scene s_Scene;
        static float s_FixedTime;
        static readonly object s_Skip = new object();

        internal class Invocation {
            public MonoBehaviour m_Owner;
            public string m_Method;
            public float m_Time;
        }

        /// <summary>The player builds the named scene's objects here; unknown names are left empty.</summary>
        public static Action<string> SceneBuilder;
        /// <summary>Prints what the code logs, calls natively and sends to analytics.</summary>
        public static Action<string> Output = Console.WriteLine;
        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; set; }
        /// <summary>The host app is in front: the player runs no frames.</summary>
        public static bool Paused { get; private set; }
        public static string SceneName { get { return s_Scene.name; } }
        public static IEnumerable<GameObject> Roots { get { return s_Roots.ToList(); } }

        /// <summary>Marks a tree as an asset (a prefab): it is not in the scene and gets no messages.</summary>
        public static GameObject MakeAsset(GameObject go) {
            s_Roots.Remove(go);
            foreach (GameObject g in Tree(go)) {
                g.m_Asset = true;
            }
            return go;
        }

        /// <summary>
        /// Unlike Unity, where SceneManager.LoadScene completes in the next frame, this call tears
        /// down the old scene and builds and awakens the new one before it returns.
        /// </summary>
        public static void LoadScene(string name) {
            s_PendingScene = name;
            DoLoadScene();
        }

        /// <summary>Runs one frame: Start, FixedUpdate, Update, coroutines and Invoke, LateUpdate, end of frame.</summary>
        public static void Frame() {
            FrameCount++;
            Time.Advance();
            foreach (MonoBehaviour mb in Behaviours()) {
                if (!mb.m_Started && mb.isActiveAndEnabled) {
                    mb.m_Started = true;
                    object r = Call(mb, "Start", null);
                    if (r is IEnumerator e) {
                        StartCoroutine(mb, e);
                    }
                }
            }
            s_FixedTime += Time.deltaTime;
            while (s_FixedTime >= Time.fixedDeltaTime) {
                s_FixedTime -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Broadcast("Update");
            foreach (Invocation inv in s_Invokes.Where(i => i.m_Time <= Time.time).ToList()) {
                s_Invokes.Remove(inv);
                if (inv.m_Owner && inv.m_Owner.isActiveAndEnabled) {
                    Call(inv.m_Owner, inv.m_Method, null);
                }
            }
            ResumeCoroutines(false);
            Broadcast("LateUpdate");
            // Each camera gets a fresh blank render texture passed as both source and destination
            // of OnRenderImage, whereas Unity gives an image filter a separate source holding the
            // rendered picture.
            foreach (Camera cam in Object.FindObjectsOfType<Camera>()) {
                RenderTexture frame = new RenderTexture(Screen.width, Screen.height, 24);
                foreach (MonoBehaviour mb in cam.GetComponents<MonoBehaviour>().Where(m => m.isActiveAndEnabled)) {
                    MethodInfo m = mb.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    m?.Invoke(mb, new object[] { frame, frame });
                }
                Broadcast("OnRenderObject");
            }
            ResumeCoroutines(true);
            SceneManagement.SceneManager.Tick();
            // Objects passed to Destroy during this frame are only removed here, so they still
            // receive the render calls and the end-of-frame coroutine steps; Unity destroys them
            // before rendering.
            foreach (Object o in s_ToDestroy.ToList()) {
                DestroyNow(o);
            }
            s_ToDestroy.Clear();
            Input.EndFrame();
            if (s_PendingScene != null) {
                DoLoadScene();
            }
        }

        /// <summary>The host app comes to the front (true) or hands back (false), as OnApplicationPause tells.</summary>
        public static void Pause(bool paused) {
            Paused = paused;
            Time.Hold(paused);
            foreach (MonoBehaviour mb in Behaviours()) {
                if (mb.m_Awoken && mb.isActiveAndEnabled && !mb.m_Destroyed) {
                    Call(mb, "OnApplicationPause", paused);
                }
            }
        }

        static void DoLoadScene() {
            string name = s_PendingScene;
            s_PendingScene = null;
            foreach (GameObject go in s_Roots.Where(g => !g.m_DontDestroy).ToList()) {
                DestroyNow(go);
            }
            s_Scene = new SceneManagement.Scene { name = name };
            List<GameObject> before = s_Roots.ToList();
            s_Loading = true;
            try {
                SceneBuilder?.Invoke(name);
            } finally {
                s_Loading = false;
            }
            foreach (GameObject go in s_Roots.Except(before).ToList()) {
                if (go.activeInHierarchy) {
                    Activate(go);
                }
            }
            SceneManagement.SceneManager.OnLoaded(s_Scene);
        }

        internal static IEnumerable<GameObject> Tree(GameObject go) {
            yield return go;
            foreach (Transform child in go.transform.m_Children.ToList()) {
                foreach (GameObject g in Tree(child.gameObject)) {
                    yield return g;
                }
            }
        }

        /// <summary>The scene's active objects, in tree order.</summary>
        public static IEnumerable<GameObject> ActiveObjects() {
            return s_Roots.ToList().SelectMany(Tree).Where(g => g.activeInHierarchy);
        }

        static List<MonoBehaviour> Behaviours() {
            return ActiveObjects().SelectMany(g => g.m_Components).OfType<MonoBehaviour>().ToList();
        }

        static void Broadcast(string message) {
            foreach (MonoBehaviour mb in Behaviours()) {
                if (mb.m_Started && mb.isActiveAndEnabled && !mb.m_Destroyed) {
                    Call(mb, message, null);
                }
            }
        }

        /// <summary>Calls a message or method by name, as Unity's messages and SendMessage do.</summary>
        internal static object Call(Component target, string method, object arg) {
            MethodInfo m = Find(target.GetType(), method, arg != null);
            if (m == null) {
                return null;
            }
            try {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static MethodInfo Find(Type type, string method, bool withArg) {
            if (!s_Methods.TryGetValue((type, method + withArg), out MethodInfo found)) {
                for (Type t = type; t != null && found == null; t = t.BaseType) {
                    MethodInfo[] ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == method && x.GetParameters().Length <= 1).ToArray();
                    found = ms.FirstOrDefault(x => x.GetParameters().Length == (withArg ? 1 : 0)) ?? ms.FirstOrDefault();
                }
                s_Methods[(type, method + withArg)] = found;
            }
            return found;
        }

        internal static void Awake(Component c) {
            if (!c.m_Awoken) {
                c.m_Awoken = true;
                Call(c, "Awake", null);
            }
            if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) {
                Call(c, "OnEnable", null);
            }
        }

        internal static void Activate(GameObject go) {
            foreach (Component c in go.m_Components.ToList()) {
                if (go.activeInHierarchy && !c.m_Destroyed) {
                    Awake(c);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToList()) {
                if (child.gameObject.activeInHierarchy) {
                    Activate(child.gameObject);
                }
            }
        }

        internal static void Deactivate(GameObject go) {
            foreach (GameObject g in Tree(go).Where(x => x.activeInHierarchy).ToList()) {
                foreach (Component c in g.m_Components.ToList()) {
                    if (c is MonoBehaviour mb) {
                        StopCoroutines(mb);
                    }
                    if (c.m_Awoken && c is Behaviour b && b.enabled) {
                        Call(c, "OnDisable", null);
                    }
                }
            }
        }

        internal static void Destroy(Object obj, bool now) {
            if (obj == null) {
                return;
            }
            if (now) {
                DestroyNow(obj);
            } else {
                s_ToDestroy.Add(obj);
            }
        }

        static void DestroyNow(Object obj) {
            if (obj.m_Destroyed) {
                return;
            }
            if (obj is GameObject go) {
                if (go.activeInHierarchy) {
                    Deactivate(go);
                }
                foreach (GameObject g in Tree(go).ToList()) {
                    foreach (Component c in g.m_Components.ToList()) {
                        if (c.m_Awoken) {
                            Call(c, "OnDestroy", null);
                        }
                        c.m_Destroyed = true;
                    }
                    g.m_Destroyed = true;
                }
                Transform p = go.transform.m_Parent;
                if (p != null) {
                    p.m_Children.Remove(go.transform);
                }
                s_Roots.Remove(go);
            } else if (obj is Component c) {
                if (c is Behaviour b && b.enabled && c.m_Awoken && c.gameObject.activeInHierarchy) {
                    Call(c, "OnDisable", null);
                }
                if (c.m_Awoken) {
                    Call(c, "OnDestroy", null);
                }
                if (c is MonoBehaviour mb) {
                    StopCoroutines(mb);
                }
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
            } else {
                obj.m_Destroyed = true;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            Coroutine co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner) {
            foreach (Coroutine co in s_Coroutines.Where(c => c.m_Owner == owner)) {
                co.m_Done = true;
            }
        }

        static void ResumeCoroutines(bool endOfFrame) {
            foreach (Coroutine co in s_Coroutines.ToList()) {
                if (!co.m_Done && (co.m_Wait is WaitForEndOfFrame) == endOfFrame && Ready(co)) {
                    Step(co);
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static bool Ready(Coroutine co) {
            switch (co.m_Wait) {
                case WaitForSeconds _: return Time.time >= co.m_Until;
                case Coroutine other: return other.m_Done;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return co.m_Frame < FrameCount;
            }
        }

        static void Step(Coroutine co) {
            while (!co.m_Done) {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try {
                    moved = top.MoveNext();
                } catch (Exception e) {
                    Debug.LogException(e);
                    co.m_Done = true;
                    return;
                }
                if (!moved) {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) {
                        co.m_Done = true;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction)) {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = current;
                co.m_Frame = FrameCount;
                if (current is WaitForSeconds wait) {
                    co.m_Until = Time.time + wait.m_Seconds;
                }
                if (Ready(co) && (current is CustomYieldInstruction || current is AsyncOperation || (current is Coroutine))) {
                    continue;
                }
                return;
            }
        }

        /// <summary>Instantiate: copies the tree with its components; references inside it point at the copies.</summary>
        internal static Object Clone(Object original, Transform parent) {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList()) {
                if (pair.Key is Component) {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                }
            }
            copy.name = source.name + "(Clone)";
            bool loading = s_Loading;
            s_Loading = true;
            copy.transform.SetParent(parent, false);
            s_Loading = loading;
            // While the scene builder runs, a copy's Awake and OnEnable are left to DoLoadScene,
            // which activates the roots the builder added, whereas Unity's Instantiate calls them
            // at once.
            if (!copy.m_Asset && copy.activeInHierarchy && !s_Loading) {
                Activate(copy);
            }
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map) {
            GameObject copy = new GameObject(source.name, false) { m_ActiveSelf = source.m_ActiveSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.m_Components.Skip(1)) {
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                cc.m_GameObject = copy;
                copy.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.m_Children) {
                GameObject cg = CopyTree(child.gameObject, map);
                cg.transform.m_Parent = copy.transform;
                copy.transform.m_Children.Add(cg.transform);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map) {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly;
                    object value = serialized ? CopyValue(f.GetValue(from), f.FieldType, map) : s_Skip;
                    if (value != s_Skip) {
                        f.SetValue(to, value);
                    }
                }
            }
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map) {
            if (value == null || type.IsPrimitive || type.IsEnum || value is string) {
                return value;
            }
            if (value is Object o) {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is UnityEventBase ev) {
                return ev.CopyFor(map);
            }
            if (value is Array arr) {
                Array copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) {
                    copy.SetValue(CopyValue(arr.GetValue(i), type.GetElementType(), map), i);
                }
                return copy;
            }
            if (value is IList list && type.IsGenericType) {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) {
                    copy.Add(CopyValue(item, type.GetGenericArguments()[0], map));
                }
                return copy;
            }
            if (value.GetType().IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate)) {
                object copy = value.GetType().IsValueType ? value : RuntimeHelpers.GetUninitializedObject(value.GetType());
                CopyFields(value, copy, value.GetType(), map);
                return copy;
            }
            return s_Skip;
        }
    }
}
