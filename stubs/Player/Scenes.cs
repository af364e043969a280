// Stand-in for the app's scenes, which are not in the sources: each is built in code when
// SceneManager loads it, with the objects and inspector values that the code uses.
using System;
using System.IO;
using DoozyUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace StickmenPlayer {

    public static partial class Scenes {
        static GameObject s_Global;

        public static void Build(string name) {
            switch (name) {
                case "Login": Login(); break;
                case "MainScene": case "StudentMain": MainPage(); break;
                case "QA_Game": QAGame(); break;
                case "Entrance": Entrance(); break;
                case "AR_SCAN": ARScan(); break;
                case "Video_List_View": VideoList(); break;
                case "Plant_Recog": PlantRecog(); break;
                case "PicFind": PicFind(); break;
                default: Debug.Log("scene " + name + " is not built"); break;
            }
        }

        /// <summary>The global prefab that CreateGlobalInstances instantiates once.</summary>
        static GameObject Global() {
            if (s_Global == null) {
                StickmenNetwork network = Scene.Prefab<StickmenNetwork>("GlobalInstances");
                s_Global = network.gameObject;
                network.m_LogicServer = Player.ServerUrl;
                s_Global.AddComponent<AudioSource>();
                Achievements(s_Global.AddComponent<AchievementManager>());
                Localization localization = s_Global.AddComponent<Localization>();
                string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Localization.txt")).Replace("\r\n", "\n");
                localization.m_Texts = new[] { new Localization.LocText { m_Language = SystemLanguage.ChineseSimplified, m_Default = true, m_Localization = text } };
                DoozyUINetwork doozy = s_Global.AddComponent<DoozyUINetwork>();
                Listen(doozy, doozy.onUIGameEvent);
            }
            return s_Global;
        }

        /// <summary>A Doozy game-event listener wired to the handler, as the inspector wires it.</summary>
        internal static void Listen(Component owner, UnityAction<string> handler) {
            GameEventListener listener = owner.gameObject.AddComponent<GameEventListener>();
            listener.onGameEvent.AddListener(handler);
        }

        internal static Button Button(string name, Component parent, UnityAction action) {
            Button button = Scene.Add<Button>(name, parent);
            button.onClick.AddListener(action);
            return button;
        }

        static Image Picture(string name, Component parent, string sprite, bool enabled = true) {
            Image image = Scene.Add<Image>(name, parent);
            // A sprite made here with new holds nothing but its name, whereas Unity gives Sprite
            // no public constructor and builds sprites with Sprite.Create from a texture.
            image.sprite = new Sprite { name = sprite };
            image.enabled = enabled;
            return image;
        }

        static Text Label(string name, Component parent, string text) {
            Text label = Scene.Add<Text>(name, parent);
            label.text = text;
            return label;
        }

        static void Login() {
            CreateGlobalInstances global = Scene.Add<CreateGlobalInstances>("CreateGlobalInstances");
            global.m_Prefab = Global();
            Canvas canvas = Scene.Add<Canvas>("Canvas");
            StickmenLoginController login = Scene.Add<StickmenLoginController>("LoginController", canvas);
            login.m_MainPage = GlobalSettings.UNITY_MAIN_SCENE;
            login.m_InputFieldUserName = Scene.Add<InputField>("UserName", canvas);
            login.m_InputFieldPassword = Scene.Add<InputField>("Password", canvas);
            login.m_ToggleUserPermission = Scene.Add<Toggle>("UserPermission", canvas);
            login.m_ToggleUserPermission.onValueChanged.AddListener(login.OnToggleUserPermission);
            Text permissionLabel = Scene.Add<Text>("UserPermissionLabel", login.m_ToggleUserPermission);
            login.m_TextHint = Scene.Add<Text>("Hint", canvas);
            login.m_SplashScreen = Scene.Add<Image>("Splash", canvas).rectTransform;
            Button("LoginButton", canvas, login.OnLogin);
            UILocalization localization = Scene.Add<UILocalization>("UILocalization", canvas);
            localization.m_Texts = new[] { new UILocalization.LocText { m_Text = permissionLabel, m_Localization = Locs.L_LOGIN_HINT_USER_PERMISSION } };
            Scene.FillAll(login);
        }
    }
}
