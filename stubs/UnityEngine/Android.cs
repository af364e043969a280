// Stand-in for the native Android app that hosts Unity (UnityEngine.AndroidJavaClass and
// AndroidJavaObject): the activity (`currentActivity`) and com.norlafen.nativecamar.ARModuleBridge.
// Each call is printed; answers come from the values that the player was told (`native METHOD VALUE`).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public class AndroidJavaObject : IDisposable {
        /// <summary>What the native app answers to each method, as the player was told.</summary>
        public static readonly Dictionary<string, string> Answers = new Dictionary<string, string>();
        readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

        protected object Answer(Type type, string methodName, object[] args) {
            Debug.Log("native: " + m_ClassName.Split('.').Last() + "." + methodName + "(" + string.Join(", ", args.Select(a => a is string ? "\"" + a + "\"" : a)) + ")");
            if (!Answers.TryGetValue(methodName, out string value)) {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            return type == typeof(string) ? value : Convert.ChangeType(value, type);
        }

        public void Call(string methodName, params object[] args) { Answer(typeof(object), methodName, args); }
        public void CallStatic(string methodName, params object[] args) { Answer(typeof(object), methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return (T)Answer(typeof(T), methodName, args); }
        public void Dispose() { }
        public T GetStatic<T>(string fieldName) {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(m_ClassName + "." + fieldName) : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
