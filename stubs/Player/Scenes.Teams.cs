// Stand-in for the main page's team and leaderboard pages.
using UnityEngine;

namespace StickmenPlayer {

    public static partial class Scenes {
        static void MainTeams(Canvas canvas) {
        }

        static void MainLeaderboard(Canvas canvas) {
        }
    }
}
