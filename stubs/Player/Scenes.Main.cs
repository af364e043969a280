// Stand-in for the main page's scenes (MainScene and StudentMain hold the same page).
using UnityEngine;
using UnityEngine.UI;

namespace StickmenPlayer {

    public static partial class Scenes {
        static void MainPage() {
            Canvas canvas = Scene.Add<Canvas>("Canvas");
            UIMainPageNavigation navigation = Scene.Add<UIMainPageNavigation>("Navigation", canvas);
            navigation.arScanSceneName = "AR_SCAN";
            navigation.plantRecogScaneName = "Plant_Recog";
            navigation.offlineVideoSceneName = "Video_List_View";
            MainTeams(canvas);
            MainLeaderboard(canvas);
            MainAchievements(canvas);
            MainProfile(canvas);
            Scene.FillAll(canvas);
        }
    }
}
