// Stand-in for the Plant_Recog and picture-find scenes, and the main page's achievement and
// profile pages.
using UnityEngine;

namespace StickmenPlayer {

    public static partial class Scenes {
        static void PlantRecog() {
        }

        static void PicFind() {
        }

        static void MainAchievements(Canvas canvas) {
        }

        static void MainProfile(Canvas canvas) {
        }
    }
}
