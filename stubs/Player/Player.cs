// Stand-in for the Unity player (the start): it starts the server stand-in unless --server is given,
// sets the data folders, loads the first scene, runs the frame loop and takes the typed commands
// of ../shared/DESIGN.md from standard input, one a line.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DoozyUI;
using StickmenServer;
using UnityEngine;
using UnityEngine.UI;

namespace StickmenPlayer {

    public static class Player {
        public static string ServerUrl;
        public static string PlantUrl;
        static readonly BlockingCollection<string> s_Commands = new BlockingCollection<string>();

        public static int Main(string[] args) {
            string data = Path.Combine(AppContext.BaseDirectory, "data");
            for (int i = 0; i + 1 < args.Length; i += 2) {
                if (args[i] == "--data") {
                    data = Path.GetFullPath(args[i + 1]);
                } else if (args[i] == "--server") {
                    ServerUrl = args[i + 1].TrimEnd('/') + "/";
                }
            }
            if (ServerUrl == null) {
                FakeServer server = FakeServer.Start();
                server.Log = Console.Out;
                ServerUrl = server.BaseUrl;
            }
            PlantUrl = ServerUrl + "plant/";
            Application.persistentDataPath = data;
            Application.temporaryCachePath = Path.Combine(data, "cache");
            Directory.CreateDirectory(Application.temporaryCachePath);
            Engine.SceneBuilder = Scenes.Build;
            Engine.LoadScene("Login");
            new Thread(() => {
                string line;
                while ((line = Console.ReadLine()) != null) {
                    s_Commands.Add(line);
                }
                s_Commands.CompleteAdding();
            }) { IsBackground = true }.Start();
            while (!Engine.QuitRequested) {
                Frame();
                if (s_Commands.TryTake(out string command)) {
                    Execute(command);
                } else if (s_Commands.IsCompleted) {
                    break;
                }
            }
            return 0;
        }

        /// <summary>Runs one typed command.</summary>
        public static void Execute(string line) {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) {
                return;
            }
            string arg = words.Length > 1 ? words[1] : null;
            string rest = words.Length > 2 ? words[2] : null;
            try {
                switch (words[0]) {
                    case "show": Show(); break;
                    case "tap": Tap(arg, rest); break;
                    case "click": Click(arg); break;
                    case "type": Type(arg, rest ?? ""); break;
                    case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg)); break;
                    case "press": Press(arg); break;
                    case "drag": Drag(arg, float.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "scan": Vuforia.VuforiaHost.Scan(arg); break;
                    case "native": AndroidJavaObject.Answers[arg] = rest; break;
                    case "send": Find(arg).SendMessage(rest.Split(' ')[0], rest.Contains(' ') ? rest.Substring(rest.IndexOf(' ') + 1) : null); break;
                    case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                    case "pause": Engine.Pause(true); break;
                    case "resume": Engine.Pause(false); break;
                    case "quit": Engine.QuitRequested = true; break;
                    default: Console.WriteLine("unknown command: " + words[0]); break;
                }
            } catch (Exception e) when (!(e is TargetInvocationException)) {
                Console.WriteLine("command failed: " + e.Message);
            }
        }

        /// <summary>One frame, held to Application.targetFrameRate as the device's player does; none while
        /// the host app has paused it.</summary>
        static void Frame() {
            float start = Time.realtimeSinceStartup;
            if (!Engine.Paused) {
                Engine.Frame();
            }
            int rest = (int)((1f / Application.targetFrameRate - (Time.realtimeSinceStartup - start)) * 1000);
            if (rest > 0) {
                Thread.Sleep(rest);
            }
        }

        public static void Wait(float seconds) {
            float end = Time.realtimeSinceStartup + seconds;
            while (Time.realtimeSinceStartup < end && !Engine.QuitRequested) {
                Frame();
            }
        }

        /// <summary>The active object of that name; NAME#2 is the second in show's order.</summary>
        static GameObject Find(string name) {
            int hash = name.LastIndexOf('#');
            int index = hash > 0 ? int.Parse(name.Substring(hash + 1)) : 1;
            string n = hash > 0 ? name.Substring(0, hash) : name;
            GameObject go = Engine.ActiveObjects().Where(g => g.name == n).Skip(index - 1).FirstOrDefault();
            if (go == null) {
                throw new ArgumentException("no active object " + name);
            }
            return go;
        }

        static void Show() {
            Console.WriteLine("scene: " + Engine.SceneName);
            UINotification n = UIManager.CurrentNotification;
            if (n != null) {
                Console.WriteLine("notification: " + n.Description);
            }
            foreach (GameObject go in Engine.ActiveObjects().Where(Drawn)) {
                Selectable s = go.GetComponent<Selectable>();
                string off = s != null && !s.interactable ? " (not interactable)" : "";
                foreach (Component c in go.GetComponents<Component>()) {
                    if (c is Text t && t.enabled) {
                        Console.WriteLine("  " + go.name + ": " + t.text);
                    } else if (c is InputField f) {
                        Console.WriteLine("  " + go.name + " [" + f.text + "]" + off);
                    } else if (c is Toggle tg) {
                        Console.WriteLine("  " + go.name + " (" + (tg.isOn ? "on" : "off") + ")" + off);
                    } else if (c is Button) {
                        Console.WriteLine("  " + go.name + " <button>" + off);
                    } else if (c is Image img && img.enabled && img.sprite != null) {
                        Console.WriteLine("  " + go.name + " <image " + img.sprite.name + " " + ((RectTransform)go.transform).sizeDelta + ">");
                    } else if (c is RawImage raw && raw.enabled && raw.texture != null) {
                        Console.WriteLine("  " + go.name + " <image " + raw.texture.name + ">");
                    } else if (c is Slider sl) {
                        Console.WriteLine("  " + go.name + " <slider " + sl.value.ToString("0.00", CultureInfo.InvariantCulture) + ">");
                    }
                }
            }
        }

        /// <summary>Not under a disabled Canvas (which draws nothing).</summary>
        static bool Drawn(GameObject go) {
            for (Transform t = go.transform; t != null; t = t.parent) {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled) {
                    return false;
                }
            }
            return true;
        }

        static void Tap(string target, string arg) {
            int dot = target.LastIndexOf('.');
            string typeName = target.Substring(0, dot);
            string method = target.Substring(dot + 1);
            Component c = Engine.ActiveObjects().SelectMany(g => g.GetComponents<Component>())
                .FirstOrDefault(x => x.GetType().Name == typeName && (!(x is Behaviour b) || b.enabled));
            if (c == null) {
                throw new ArgumentException("no active " + typeName);
            }
            MethodInfo m = c.GetType().GetMethods().First(x => x.Name == method && x.GetParameters().Length >= (arg == null ? 0 : 1)
                && x.GetParameters().Skip(arg == null ? 0 : 1).All(p => p.IsOptional));
            object[] args = m.GetParameters().Select((p, i) => i == 0 && arg != null ? Convert(arg, p.ParameterType) : p.DefaultValue).ToArray();
            m.Invoke(c, args);
        }

        static object Convert(string value, System.Type type) {
            return type.IsEnum ? Enum.Parse(type, value) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static void Click(string name) {
            GameObject go = Interactable(name);
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null) {
                toggle.isOn = !toggle.isOn;
            } else {
                go.GetComponent<Button>().onClick.Invoke();
            }
        }

        /// <summary>A drag of the named slider to the value: pointer down, value, pointer up; or a pull
        /// of the named scroll list's content down by that many pixels, let go where it is.</summary>
        static void Drag(string name, float value) {
            GameObject go = Find(name);
            ScrollRect scroll = go.GetComponent<ScrollRect>();
            if (scroll != null) {
                UnityEngine.EventSystems.PointerEventData e = new UnityEngine.EventSystems.PointerEventData();
                scroll.OnBeginDrag(e);
                scroll.content.localPosition -= new Vector3(0, value, 0);
                e.position = new Vector2(0, -value);
                scroll.OnEndDrag(e);
                scroll.content.localPosition += new Vector3(0, value, 0);
                return;
            }
            Slider slider = go.GetComponent<Slider>();
            slider.OnPointerDown(new UnityEngine.EventSystems.PointerEventData());
            slider.value = value;
            slider.OnPointerUp(new UnityEngine.EventSystems.PointerEventData());
        }

        static void Type(string name, string text) {
            InputField field = Interactable(name).GetComponent<InputField>();
            field.text = text;
            field.onValueChanged.Invoke(text);
            field.onEndEdit.Invoke(text);
        }

        /// <summary>The named object, unless its widget is not interactable: the engine's widgets take no
        /// input then.</summary>
        static GameObject Interactable(string name) {
            GameObject go = Find(name);
            Selectable s = go.GetComponent<Selectable>();
            if (s != null && !s.interactable) {
                throw new ArgumentException(name + " is not interactable");
            }
            return go;
        }

        static void Press(string button) {
            UINotification n = UIManager.CurrentNotification;
            if (n == null) {
                throw new ArgumentException("no notification is shown");
            }
            if (!n.Press(button)) {
                throw new ArgumentException("the notification has no button " + button);
            }
        }
    }
}
