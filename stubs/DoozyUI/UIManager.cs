// Stand-in for DoozyUI (an Asset Store UI plugin): UIManager's game events and notifications, plainly.
// Game events go to the active GameEventListener components (what the scenes' inspector wires);
// a shown notification keeps its texts, buttons and callbacks for the player to print and press.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace DoozyUI {

    public static class UIManager {
        static readonly List<UINotification> s_Shown = new List<UINotification>();

        /// <summary>Notification prefabs by name (Doozy loads them from Resources); a name not here gets a bare object.</summary>
        public static readonly Dictionary<string, GameObject> NotificationPrefabs = new Dictionary<string, GameObject>();

        /// <summary>The last shown notification that is still up, or null.</summary>
        public static UINotification CurrentNotification {
            get {
                s_Shown.RemoveAll(n => n == null);
                return s_Shown.LastOrDefault();
            }
        }

        /// <summary>Calls every active and enabled listener for this event (a listener dies with its scene).</summary>
        public static void SendGameEvent(string gameEvent) {
            foreach (GameEventListener l in Object.FindObjectsOfType<GameEventListener>()) {
                if (l != null && l.isActiveAndEnabled && (string.IsNullOrEmpty(l.gameEvent) || l.gameEvent == gameEvent)) {
                    l.onGameEvent.Invoke(gameEvent);
                }
            }
        }

        // addToQueue: the sources always pass false, so every notification shows at once.
        public static UINotification ShowNotification(string prefabName, float lifetime, bool addToQueue, string title, string message, UnityAction hideCallback = null) {
            return Show(prefabName, lifetime, title, message, new string[0], new string[0], new UnityAction[0], hideCallback);
        }

        public static UINotification ShowNotification(string prefabName, float lifetime, bool addToQueue, string title, string[] buttonNames, string[] buttonTexts, UnityAction[] buttonCallbacks, UnityAction hideCallback = null) {
            return Show(prefabName, lifetime, title, string.Empty, buttonNames, buttonTexts, buttonCallbacks, hideCallback);
        }

        static UINotification Show(string prefabName, float lifetime, string title, string message, string[] names, string[] texts, UnityAction[] callbacks, UnityAction hideCallback) {
            GameObject go = NotificationPrefabs.TryGetValue(prefabName, out GameObject prefab) ? Object.Instantiate(prefab) : new GameObject(prefabName);
            UINotification n = go.GetComponent<UINotification>();
            if (n == null) {
                n = go.AddComponent<UINotification>();
            }
            n.Set(prefabName, lifetime, title, message, names ?? new string[0], texts ?? new string[0], callbacks ?? new UnityAction[0], hideCallback);
            s_Shown.Add(n);
            Debug.Log(n.Description);
            return n;
        }

        internal static void Hidden(UINotification n) { s_Shown.Remove(n); }
    }

    /// <summary>A scene's game-event listener: onGameEvent gets the event's name.</summary>
    public class GameEventListener : MonoBehaviour {
        /// <summary>Empty: every game event; otherwise only this one.</summary>
        public string gameEvent = "";
        public UnityEvent<string> onGameEvent = new UnityEvent<string>();
    }

    /// <summary>A shown notification. Lifetime &gt; 0 hides it after that many seconds; -1 keeps it until a button is pressed.</summary>
    public class UINotification : MonoBehaviour {
        float m_HideAt;
        bool m_Hidden;

        public string PrefabName { get; private set; }
        public float Lifetime { get; private set; }
        public string Title { get; private set; }
        public string Message { get; private set; }
        public string[] ButtonNames { get; private set; }
        public string[] ButtonTexts { get; private set; }
        public UnityAction[] ButtonCallbacks { get; private set; }
        public UnityAction HideCallback { get; private set; }

        /// <summary>e.g. "notification StickmenNotification: title message [OkButton:确定]".</summary>
        public string Description {
            get {
                IEnumerable<string> parts = new[] { Title, Message }.Where(s => !string.IsNullOrEmpty(s))
                    .Concat(ButtonNames.Select((b, i) => "[" + b + ":" + (i < ButtonTexts.Length ? ButtonTexts[i] : "") + "]"));
                return "notification " + PrefabName + ": " + string.Join(" ", parts);
            }
        }

        internal void Set(string prefabName, float lifetime, string title, string message, string[] names, string[] texts, UnityAction[] callbacks, UnityAction hideCallback) {
            PrefabName = prefabName;
            Lifetime = lifetime;
            Title = title;
            Message = message;
            ButtonNames = names;
            ButtonTexts = texts;
            ButtonCallbacks = callbacks;
            HideCallback = hideCallback;
            m_HideAt = Time.time + lifetime;
        }

        /// <summary>Calls the named button's action (if it has one), then hides. False if there is no such button or it is hidden.</summary>
        public bool Press(string buttonName) {
            int i = System.Array.IndexOf(ButtonNames, buttonName);
            if (i < 0 || m_Hidden) {
                return false;
            }
            if (i < ButtonCallbacks.Length && ButtonCallbacks[i] != null) {
                ButtonCallbacks[i]();
            }
            HideNotification(false);
            return true;
        }

        /// <summary>Hides at once (the stand-in has no animation): calls the hide callback and destroys the object.</summary>
        public void HideNotification(bool instant) {
            if (m_Hidden) {
                return;
            }
            m_Hidden = true;
            UIManager.Hidden(this);
            HideCallback?.Invoke();
            Destroy(gameObject);
        }

        void Update() {
            if (Lifetime > 0 && Time.time >= m_HideAt) {
                HideNotification(false);
            }
        }
    }

    // Named by the sources' using aliases only (AUIEvent, EUIEvent); nothing of them is called.
    public class UICanvas {
        public class Event { }
    }

    public class EventUI { }
}
